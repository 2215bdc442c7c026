/*
 * Runs the level-select scene. Awake decides from the application flags which buttons, logos and
 * areas show. Each frame handles Escape and fades a rank area in on grid page 9 and out elsewhere.
 * Tapping an unlocked icon plays a click, starts the shared fader and logs the choice, then a
 * coroutine waits out the fade before loading. Demo and lite builds are limited to levels up to 36
 * and are sent to a message scene beyond that. The remaining public methods are button handlers,
 * and the class reloads the scene when iCloud updates the last level.
 */
#region

using System.Collections;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class LevelSelectController : MonoBehaviour {
    public GameObject info;
    public GameObject infoButton;
    public GameObject leaderboardButton;
    public MadLevelManager.MadLevelGridLayout madLevelGridLayout;
    public GameObject subVersionLogo;
    public GameObject rankArea;
    public GameObject bottomArea;
    public Rank rankAreaRank;
    public Text rankAreaText;

    /// <summary>
    /// Counts taps on the cheat button. It is never reset in this class.
    /// </summary>
    int cheatButtonCount = 0;

    #region Register/Unregister

    void OnEnable() {
        Singleton<MyApplication>.Instance.player.LastLevelUpdatedFromICloud += LastLevelUpdatedFromICloud;
        IOSSharedApplication.OnUrlCheckResultAction += OnUrlCheckResultAction;
    }
    void OnDisable() {
        // The singleton may already be destroyed at shutdown. The static URL-check event below is
        // removed regardless.
        if (Singleton<MyApplication>.Instance != null) {
            Singleton<MyApplication>.Instance.player.LastLevelUpdatedFromICloud -= LastLevelUpdatedFromICloud;
        }
        IOSSharedApplication.OnUrlCheckResultAction -= OnUrlCheckResultAction;
    }

    #endregion

    #region Setup

    void Awake() {
        // wake up
        Singleton<MyApplication>.Instance.WakeUp();

        // the dummy stays locked until the last level is completed
        MadLevelManager.MadLevelProfile.SetLocked("Dummy", !MadLevelManager.MadLevelProfile.IsCompleted("Level 100"));

        // only if the leaderboard is available
        if (Singleton<MyApplication>.Instance.player.IsLeaderboardAvailable()) {
            leaderboardButton.SetActive(true);
        } else {
            leaderboardButton.SetActive(false);
        }

        if (Singleton<MyApplication>.Instance.isLite) {
            subVersionLogo.SetActive(true);
        }

        // hide the info button on demo
        if (Singleton<MyApplication>.Instance.isDemo) {
            infoButton.SetActive(false);
        }

        // The rank area starts transparent and inactive, and DisplayRankArea fades it in from this
        // state.
        rankAreaText.color = new Color(rankAreaText.color.r, rankAreaText.color.g, rankAreaText.color.b, 0);
        rankAreaRank.SetAlpha(0);
        rankArea.SetActive(false);

        // move to the top to be visible with the ad
        if (Singleton<MyApplication>.Instance.adsEnabled) {
            var rectBottomArea = bottomArea.GetComponent<RectTransform>();
            // Setting both vertical anchors and the pivot to 1 pins the area to the top edge of
            // its parent.
            rectBottomArea.anchorMin = new Vector2(rectBottomArea.anchorMin.x, 1);
            rectBottomArea.anchorMax = new Vector2(rectBottomArea.anchorMax.x, 1);
            rectBottomArea.pivot = new Vector2(rectBottomArea.pivot.x, 1);
        }
    }

    #endregion

    #region Game Loop

    void Start() {
        Singleton<MyApplication>.Instance.logController.LogPageView("Level Select");

        // if no level was played before, look at the last unlocked level
        if (string.IsNullOrEmpty(MadLevelManager.MadLevel.lastPlayedLevelName) || MadLevelManager.MadLevel.lastPlayedLevelName == "Level Select") {
            madLevelGridLayout.LookAtIcon(madLevelGridLayout.GetLastUnlockedIcon(), false);
        }

        Singleton<MyApplication>.Instance.hintController.CheckHintsToEarn();
    }

    void LastLevelUpdatedFromICloud() {
        MadLevelManager.MadLevel.ReloadCurrent();
    }

    void Update() {
        CheckBackButton();
        DisplayRankArea();
    }

    void DisplayRankArea() {
        var pageNumber = madLevelGridLayout.GetCurrentPageNumber();
        // Page 9 is the only page that shows the rank area.
        var shouldShow = pageNumber == 9;
        var alpha = rankAreaText.color.a;

        var speed = 5.0f;
        if (shouldShow) {
            // At speed 5, a full fade in either direction takes 0.2 s.
            alpha = alpha + Time.deltaTime * speed;
        } else {
            alpha = alpha - Time.deltaTime * speed;
        }
        alpha = Mathf.Clamp01(alpha);

        rankAreaText.color = new Color(rankAreaText.color.r, rankAreaText.color.g, rankAreaText.color.b, alpha);
        rankAreaRank.SetAlpha(alpha);

        // The area is deactivated only once it is fully transparent, so the fade-out stays
        // visible.
        rankArea.SetActive(alpha > 0);
    }


    void CheckBackButton() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
    }

    #endregion

    #region LoadLevel

    // only loads if it is inside the limits
    public void LoadLevel(MadLevelManager.MadLevelIcon level) {
        // A locked icon ignores the tap entirely: no sound, no fade, no log.
        if (!level.locked) {
            ButtonClickUp();

            // start fade
            var delay = Singleton<MyApplication>.Instance.fader.FadeIn();

            // The icon's arguments must hold its level number as text, since they are parsed with
            // int.Parse.
            Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Selecionou Level", int.Parse(level.level.arguments));

            // The delay returned by FadeIn is handed on so that the scene changes only after the
            // fade.
            StartCoroutine(DelayedLoadLevel(level, delay));
        }
    }

    IEnumerator DelayedLoadLevel(MadLevelManager.MadLevelIcon level, float delay) {
        yield return new WaitForSeconds(delay);

        // Full builds load any level. Demo or lite builds load levels up to 36, the first three
        // groups of twelve, and otherwise the matching message scene; lite wins if both flags are
        // set.
        if (!Singleton<MyApplication>.Instance.isDemo && !Singleton<MyApplication>.Instance.isLite) {
            level.LoadLevel();
        } else if (int.Parse(level.level.arguments) <= 36) {
            level.LoadLevel();
        } else {
            if (Singleton<MyApplication>.Instance.isLite) {
                MadLevelManager.MadLevel.LoadLevelByName("Lite Message");
            } else {
                MadLevelManager.MadLevel.LoadLevelByName("Demo Message");
            }
        }
    }

    #endregion

    #region Info

    public void ShowInfo() {
        Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Exibir Info");
        info.SetActive(true);
    }

    public void CloseInfo() {
        var animator = info.GetComponent<Animator>();
        if (animator != null) {
            animator.SetTrigger("Exit");
        }

        // Waits 0.5 s before deactivating so the Exit animation can play. The info is deactivated
        // even when it has no Animator.
        StartCoroutine(DisableInfoAfterDelay(0.5f));
    }

    IEnumerator DisableInfoAfterDelay(float delay) {
        yield return new WaitForSeconds(delay);
        info.SetActive(false);
    }

    #endregion

    #region Leaderboard

    public void ShowLeaderboard() {
        // Availability is checked again at tap time, not only when Awake set the button's
        // visibility.
        if (Singleton<MyApplication>.Instance.player.IsLeaderboardAvailable()) {
            Singleton<MyApplication>.Instance.player.ShowLeaderboard();
        }
    }

    #endregion

    #region Social

    public void LikeOnFacebook() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            // On iPhone the Facebook app scheme is checked first. OnUrlCheckResultAction then
            // opens the app profile, or falls back to the web page if the check failed.
            IOSSharedApplication.Instance.CheckUrl("fb://");
        } else {
            Application.OpenURL("https://www.facebook.com/examplepuzzlegame");
        }
    }

    void OnUrlCheckResultAction(ISN_CheckUrlResult result) {
        if (result.IsSucceeded) {
            Application.OpenURL("fb://profile/000000000000000");
        } else {
            Application.OpenURL("https://www.facebook.com/examplepuzzlegame");
        }
    }

    public void RateApp() {
        Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Avaliar");
        Singleton<MyApplication>.Instance.rate.RateApp();
    }

    #endregion

    #region UI

    public void ButtonClick() {
        Singleton<MyApplication>.Instance.soundController.PlayClickSound();
    }

    public void ButtonClickUp() {
        Singleton<MyApplication>.Instance.soundController.PlayClickSoundUp();
    }

    public void ButtonClickDown() {
        Singleton<MyApplication>.Instance.soundController.PlayClickSoundDown();
    }

    #endregion

    #region Cheat

    public void CheatButtonClick() {
        cheatButtonCount++;
        // The cheat scene loads on the 31st tap and on every tap after it.
        if (cheatButtonCount > 30) {
            Singleton<MyApplication>.Instance.logController.LogEvent("Cheat", "Abriu CheatScene");
            MadLevelManager.MadLevel.LoadLevelByName("Cheat");
        }
    }

    #endregion
}
