/*
 * Keeps the player's level progress in step across GameSparks, Game Center and the iCloud
 * key-value store. It also holds three values stored on the device: the first version installed,
 * whether the player came from the lite build, and the rank earned for finishing every level.
 * SetLevelCompleted sends a finished level to each service, and the GameSparks and Game Center
 * sign-in handlers resend the last completed level. iCloud is merged both ways: after init
 * succeeds the keys are requested, and each received value is compared with local data so the
 * larger side wins. Writes of the last level wait until both init and the first read of that key
 * have happened.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MadLevelManager;
using System;
using GameSparks.Core;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine.SocialPlatforms;


public class PlayerController : MonoBehaviour {

    private bool iCloudInitialized = false;
    private bool iCloudLastLevelReceived = false;
    /// <summary>
    /// Cached copy of the cloud's last level, compared against local progress so the cloud is only
    /// ever raised; it is meaningful once iCloudLastLevelReceived is true.
    /// </summary>
    private int iCloudLastLevel;
    private string GCleaderboardId = "levelscompleted";
    /// <summary>
    /// Appended to a milestone number to form an achievement id, so the milestone 24 yields "24"
    /// followed by this suffix.
    /// </summary>
    private string GCachievementSufixId = "levelscompleted";
    private string iCloudLastLevelKey = "lastcompletedlevel";
    private string iCloudFirstVersionKey = "firstversionkey";
    private string iCloudCameFromLiteKey = "camefromlitekey";
    private string iCloudCompletedAllLevelsRankKey = "completedalllevelsrankkey";
    private string playerPrefsFirstVersionKey = "firstversionkey";
    private string playerPrefsCameFromLiteKey = "camefromlitekey";
    private string playerPrefsCompletedAllLevelsRankKey = "completedalllevelsrankkey";

    /// <summary>
    /// Raised after cloud progress has marked extra levels completed locally, so listeners can
    /// refresh what they show.
    /// </summary>
    public Action LastLevelUpdatedFromICloud;
    /// <summary>
    /// Set once per device for full builds from PlayerPrefs, and replaced by the cloud value when
    /// iCloud has one; in demo and lite builds it stays unset unless the cloud supplies it.
    /// </summary>
    public string firstVersion;

    void OnEnable() {
        GS.GameSparksAvailable += HandleGameSparksAvailable;
        GS.GameSparksAuthenticated += HandleGameSparksUserAuthenticated;
    }
    
    void OnDisable() {
        GS.GameSparksAvailable -= HandleGameSparksAvailable;
        GS.GameSparksAuthenticated -= HandleGameSparksUserAuthenticated;
    }

    void Awake() {
        // Covers GameSparks being available or signed in before this object existed, which the
        // events subscribed in OnEnable would not report.
        if (GS.Available) {
            HandleGameSparksAvailable(GS.Available);
        }

        if (GS.Authenticated) {
            HandleGameSparksUserAuthenticated(null);
        }

        // Only full builds record the first version: the first run stores the current version, and
        // later runs read the stored one back.
        if (!Singleton<MyApplication>.Instance.isDemo && !Singleton<MyApplication>.Instance.isLite) {
            if (PlayerPrefs.HasKey(playerPrefsFirstVersionKey)) {
                firstVersion = PlayerPrefs.GetString (playerPrefsFirstVersionKey);
            } else {
                firstVersion = Singleton<MyApplication>.Instance.version;
                PlayerPrefs.SetString (playerPrefsFirstVersionKey, firstVersion);
                PlayerPrefs.Save();
            }
        }

        SetupICloud ();
    }

    void Start() {
        if (IsGameCenterAvailable()) {
            Social.localUser.Authenticate(HandleGameCenterUserAuthenticated);
        }
    }

    // LEVELS

    public int GetLastLevelCompleted() {
        int lastCompletedLevel = 0;

        string lastCompletedLevelName = MadLevel.FindLastCompletedLevelName();
        // With nothing completed, or level arguments that don't parse as an integer, the result
        // stays 0 because TryParse writes 0 on failure; arguments "12" give 12.
        if (!string.IsNullOrEmpty(lastCompletedLevelName)) {
            MadLevelConfiguration.Level level = MadLevelConfiguration.GetActive().FindLevelByName(lastCompletedLevelName);
            int.TryParse(level.arguments, out lastCompletedLevel);
        }

        return lastCompletedLevel;
    }

    public void SetLevelCompleted(int level) {
        SendLevelCompletedToGameSparks (level);
        SendLevelCompletedToGameCenter (level);
        SendAchievementToGameCenter (level);
        UpdateCloudWithGameLastLevel (level);

        // Finishing the last available level, or any level beyond it, also claims the all-levels
        // rank.
        if (level >= Singleton<MyApplication>.Instance.levelsAvailable) {
            SetCompletedAllLevels ();
        }
    }

    public void SetCompletedAllLevels() {
        // A stored rank of 0 means none yet, so the rank is claimed only once and later
        // completions keep the first value.
        if (GetCompletedAllLevelsRank () == 0) {
            // The rank is the leaderboard's player count for the final level, written to both
            // PlayerPrefs and iCloud.
            int rank = Singleton<MyApplication>.Instance.leaderboardController.GetPlayerCountForLevel (Singleton<MyApplication>.Instance.levelsAvailable);
            PlayerPrefs.SetInt (playerPrefsCompletedAllLevelsRankKey, rank);
            iCloudManager.Instance.setFloat (iCloudCompletedAllLevelsRankKey, rank);

            Singleton<MyApplication>.Instance.leaderboardController.RefreshLeaderboards ();
        }
    }

    private void HandleGameSparksAvailable(bool available) {
        // Device sign-in is sent only when not already authenticated; a failed response is only
        // logged.
        if (available && !GS.Authenticated) {
            new DeviceAuthenticationRequest().Send((response) => {
                if (response.HasErrors) {
                    Debug.Log("Error Authenticating Device on GameSparks");
                }
            });
        }
    }

    private void HandleGameSparksUserAuthenticated(string playerId) {
        int levelCompleted = GetLastLevelCompleted();
        // 0 means no level completed yet, so nothing is sent; the player id argument is not used.
        if (levelCompleted > 0) {
            // Update player's level completed
            SendLevelCompletedToGameSparks (levelCompleted);
        }
    }

    private void HandleGameCenterUserAuthenticated(bool authenticated) {
        if (authenticated) {
            int levelCompleted = GetLastLevelCompleted();
            if (levelCompleted > 0) {
                SendLevelCompletedToGameCenter (levelCompleted);
                SendAchievementToGameCenter (levelCompleted, true);
            }
        } else {
            
        }
    }

    public void SendLevelCompletedToGameSparks(int level) {
        // The dontSendScores switch suppresses the event, and the response is ignored.
        if (!Singleton<MyApplication>.Instance.dontSendScores) {
            new LogEventRequest()
                .SetEventKey("LEVEL_COMPLETED_EVT")
                .SetEventAttribute("LEVEL", level)
                .Send ((response) => {
            });
        }
    }

    private void SendLevelCompletedToGameCenter(int level) {
        if (!Singleton<MyApplication>.Instance.dontSendScores && IsGameCenterAvailable () && Social.localUser.authenticated) {
            Social.ReportScore(level, GCleaderboardId, (bool success) => {
            });
        }
    }

    private void SendAchievementToGameCenter(int level, bool forceAll = false) {
        if (!Singleton<MyApplication>.Instance.dontSendScores && IsGameCenterAvailable () && Social.localUser.authenticated) {
            // Milestones run every 12 levels up to 96, then 100. Without forceAll, a milestone is
            // reported only while the level lies in its own band, so regular play reports each one
            // as it is reached. With forceAll, used after Game Center sign-in, every milestone at
            // or below the level is reported. Level 30 reports only 24 normally, and both 12 and
            // 24 when forced.
            if (level >= 12) {
                if (level < 24 || forceAll) {
                    Social.ReportProgress("12" + GCachievementSufixId, 100.0f, (bool success) => {
                    });
                }
            }

            if (level >= 24) {
                if (level < 36 || forceAll) {
                    Social.ReportProgress("24" + GCachievementSufixId, 100.0f, (bool success) => {
                    });
                }
            }

            if (level >= 36) {
                if (level < 48 || forceAll) {
                    Social.ReportProgress("36" + GCachievementSufixId, 100.0f, (bool success) => {
                    });
                }
            }

            if (level >= 48) {
                if (level < 60 || forceAll) {
                    Social.ReportProgress("48" + GCachievementSufixId, 100.0f, (bool success) => {
                    });
                }
            }

            if (level >= 60) {
                if (level < 72 || forceAll) {
                    Social.ReportProgress("60" + GCachievementSufixId, 100.0f, (bool success) => {
                    });
                }
            }

            if (level >= 72) {
                if (level < 84 || forceAll) {
                    Social.ReportProgress("72" + GCachievementSufixId, 100.0f, (bool success) => {
                    });
                }
            }

            if (level >= 84) {
                if (level < 96 || forceAll) {
                    Social.ReportProgress("84" + GCachievementSufixId, 100.0f, (bool success) => {
                    });
                }
            }

            if (level >= 96) {
                // This band is narrower, 96 to 99, because the next milestone is 100.
                if (level < 100 || forceAll) {
                    Social.ReportProgress("96" + GCachievementSufixId, 100.0f, (bool success) => {
                    });
                }
            }

            if (level >= 100) {
                // Always true once the outer test passes, so level 100 or above always reports the
                // 100 milestone.
                if (level <= 100 || forceAll) {
                    Social.ReportProgress("100" + GCachievementSufixId, 100.0f, (bool success) => {
                    });
                }
            }
        }
    }

    public bool IsLeaderboardAvailable() {
        return IsGameCenterAvailable ();
    }

    public void ShowLeaderboard() {
        if (IsLeaderboardAvailable ()) {
            ShowGameCenterLeaderboard ();
        }
    }

    private bool IsGameCenterAvailable() {
        return false;
    }

    private void ShowGameCenterLeaderboard() {
        Social.ShowLeaderboardUI ();
    }

    private void SetupICloud() {
        // The same handlers are attached to both iCloudManager and iCloudTester, so either source
        // drives the same merge logic.
        iCloudManager.OnCloudInitAction += OnCloudInitAction;
        iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
        iCloudManager.OnStoreDidChangeExternally += OnStoreDidChangeExternally;

        iCloudTester.OnCloudInitAction += OnCloudInitAction;
        iCloudTester.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
    }

    private void OnCloudInitAction(ISN_Result result) {
        if (result.IsSucceeded) {
            // Marking init here lets UpdateCloudWithGameLastLevel write once the last-level value
            // has also arrived.
            iCloudInitialized = true;
            iCloudManager.Instance.requestDataForKey(iCloudLastLevelKey);
            iCloudManager.Instance.requestDataForKey(iCloudFirstVersionKey);
            iCloudManager.Instance.requestDataForKey(iCloudCompletedAllLevelsRankKey);

            // Full builds read the came-from-lite flag, while lite builds write it as 1, so a full
            // build that later reads the same cloud data sees a non-empty value.
            if (!Singleton<MyApplication>.Instance.isLite) {
                iCloudManager.Instance.requestDataForKey (iCloudCameFromLiteKey);
            } else {
                iCloudManager.Instance.setFloat (iCloudCameFromLiteKey, 1f);
            }
        }
    }

    private void OnCloudDataReceivedAction(iCloudData data) {
        if (data.key == iCloudLastLevelKey) {
            bool updated = false;
            // Set before parsing so the fallback below can write to the cloud even when the key
            // was empty.
            iCloudLastLevelReceived = true;
            if (!data.IsEmpty) {
                try {
                    iCloudLastLevel = (int)data.floatValue;
                    // The cloud value can only raise local progress; updated becomes true even if
                    // nothing changed locally.
                    UpdateGameWithCloudLastLevel(iCloudLastLevel);
                    updated = true;
                } catch (Exception e) {
                    Debug.Log ("Error parsing iCloud key: " + data.key + " (" + e.Message + ")");
                }
            }

            // An empty or unreadable cloud value is replaced by local progress, which counts as at
            // least 1.
            if (!updated) {
                UpdateCloudWithGameLastLevel();
            }
        } else if (data.key == iCloudFirstVersionKey) {
            if (!data.IsEmpty) {
                // The cloud's first version takes precedence over the one stored locally.
                firstVersion = data.stringValue;
            } else {
                // only non-lite active version should set the first version
                if (!Singleton<MyApplication>.Instance.isDemo && !Singleton<MyApplication>.Instance.isLite) {
                    iCloudManager.Instance.setString (iCloudFirstVersionKey, firstVersion);
                }
            }
        } else if (data.key == iCloudCameFromLiteKey) {
            // if data is not empty, this user came from lite
            if (!data.IsEmpty) {
                // The flag is only ever set here; a later empty value does not clear it.
                PlayerPrefs.SetInt (playerPrefsCameFromLiteKey, 1);
            }
        } else if (data.key == iCloudCompletedAllLevelsRankKey) {
            if (!data.IsEmpty) {
                try {
                    int iCloudRank = (int)data.floatValue;

                    // The local rank is replaced when it is unset or smaller, so the larger number
                    // wins: local 40 and cloud 57 leave 57.
                    if ((GetCompletedAllLevelsRank() == 0) || (GetCompletedAllLevelsRank() < iCloudRank)) {
                        PlayerPrefs.SetInt (playerPrefsCompletedAllLevelsRankKey, iCloudRank);
                    }
                } catch (Exception e) {
                    Debug.Log ("Error parsing iCloud key: " + data.key + " (" + e.Message + ")");
                }
            }

            // Writing the merged rank back keeps the cloud equal to local; with local 0 and an
            // empty cloud, nothing is written.
            if (GetCompletedAllLevelsRank () > 0) {
                iCloudManager.Instance.setFloat (iCloudCompletedAllLevelsRankKey, GetCompletedAllLevelsRank ());
            }
        }
    }

    private void OnStoreDidChangeExternally(List<iCloudData> changedData) {
        // iCloud entries changed, probably the user got the game running on another device
        foreach (iCloudData item in changedData) {
            // Each changed entry goes through the same merge as an initial read.
            OnCloudDataReceivedAction (item);
        }
    }

    private void UpdateGameWithCloudLastLevel(int lastLevel) {
        // Local progress counts as at least 1, so an empty profile is compared as level 1.
        int gameLastLevel = Mathf.Max (1, GetLastLevelCompleted ());

        if (lastLevel > gameLastLevel) {
            // Marks every level from the local last level through the cloud's as completed,
            // including the starting one: local 3 and cloud 5 mark "Level 03", "Level 04" and
            // "Level 05". Numbers are padded to two digits, so 100 gives "Level 100".
            for (int i = gameLastLevel; i <= lastLevel; i++) {
                string newLevel = "Level " + i.ToString ("00");
                MadLevelManager.MadLevelProfile.SetCompleted (newLevel, true);
            }

            // The event fires only when the cloud was ahead of local progress.
            if (LastLevelUpdatedFromICloud != null) {
                LastLevelUpdatedFromICloud ();
            }
        }
    }

    private void UpdateCloudWithGameLastLevel() {
        int gameLastLevel = Mathf.Max (1, GetLastLevelCompleted ());
        UpdateCloudWithGameLastLevel (gameLastLevel);
    }

    private void UpdateCloudWithGameLastLevel(int lastLevel) {
        // Nothing is written until init has succeeded and the cloud's last level has been read, so
        // an unread cloud value is never overwritten; after that the cloud is only raised, never
        // lowered.
        if (iCloudInitialized && iCloudLastLevelReceived) {
            if (lastLevel > iCloudLastLevel) {
                iCloudLastLevel = lastLevel;
                iCloudManager.Instance.setFloat (iCloudLastLevelKey, iCloudLastLevel);
            }
        }
    }

    public void ClearCloudData() {
        // Each key is cleared by writing a null string, and the cached level is reset to 0.
        // iCloudLastLevelReceived stays true, so the next completed level is written straight
        // away.
        iCloudManager.Instance.setString (iCloudCameFromLiteKey, null);
        iCloudManager.Instance.setString (iCloudFirstVersionKey, null);
        iCloudManager.Instance.setString (iCloudLastLevelKey, null);
        iCloudManager.Instance.setString (iCloudCompletedAllLevelsRankKey, null);
        iCloudLastLevel = 0;
    }

    public bool CameFromLite() {
        // A lite build never counts as having come from lite.
        if (Singleton<MyApplication>.Instance.isLite) {
            return false;
        }

        return PlayerPrefs.GetInt (playerPrefsCameFromLiteKey, 0) == 1;
    }

    public int GetICloudLastLevel() {
        return iCloudLastLevel;
    }

    public string GetFirstVersion() {
        return firstVersion;
    }

    public int GetCompletedAllLevelsRank() {
        // 0 means no rank has been claimed yet.
        return PlayerPrefs.GetInt (playerPrefsCompletedAllLevelsRankKey, 0);
    }
}
