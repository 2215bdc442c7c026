/*
 * Keeps the player's hint balance as two tables of integer counters, saved in PlayerPrefs and
 * merged with iCloud key-value storage. Earned counters add to the pool: initial, bought, cheat
 * and one per milestone level. Each level entry in the unlocked table spends one hint, so the
 * balance is the difference between the two tables. Awake loads the saved counters, grants any
 * hints now due, then subscribes to iCloud events. Once iCloud initializes, every known key is
 * requested, and each reply is merged by keeping the larger of the local and cloud value.
 */
using UnityEngine;
using System.Collections.Generic;

public class HintController : MonoBehaviour
{
    /// <summary>
    /// Raised after a level's hint has been unlocked, pushed and saved.
    /// </summary>
    public System.Action OnHintUnlocked;
    /// <summary>
    /// Raised from AddHints once the earned table has changed, before the caller saves it.
    /// </summary>
    public System.Action OnHintEarned;

    /// <summary>
    /// Set only by a successful iCloud init; until then no value is pushed to the cloud.
    /// </summary>
    private bool iCloudInitialized = false;

    /// <summary>
    /// Unlock keys are this prefix plus the level number, e.g. unlockedhint5 for level 5.
    /// </summary>
    private string unlockedHintsKey = "unlockedhint";
    /// <summary>
    /// Earned keys join this prefix with one of the suffixes below, and level suffixes also append
    /// the level number, so level 24's milestone hint lives under earnedhintlevel24.
    /// </summary>
    private string earnedHintsKey = "earnedhint";

    private string earnedInitialKey = "initial";
    private string earnedLevelKey = "level";
    private string earnedBoughtKey = "bought";
    private string earnedCheatKey = "cheat";

    /// <summary>
    /// Holds 1 for each level whose hint has been spent; GetHints counts its entries rather than
    /// summing its values.
    /// </summary>
    Dictionary<string, int> unlockedHints = new Dictionary<string, int>();
    /// <summary>
    /// How many hints each earned source has granted; values grow through AddHints or through a
    /// larger cloud value.
    /// </summary>
    Dictionary<string, int> earnedHints = new Dictionary<string, int>();

    /// <summary>
    /// Mirrors what iCloud is known to hold; a key appears here only after the cloud has answered
    /// for it, and pushes go out only for keys present here.
    /// </summary>
    Dictionary<string, int> iCloudUnlockedHints = new Dictionary<string, int>();
    Dictionary<string, int> iCloudEarnedHints = new Dictionary<string, int>();

    void Awake()
	{
		// Load must run first so the earn checks below see hints already granted and do not grant
		// them twice.
		Load();
        CheckHintsToEarn();
        // Subscribing last means cloud replies merge into tables that are already loaded and
        // topped up.
        SetupICloud();
    }

    public void CheckHintsToEarn()
    {
        // Free hints are granted only while ads are off; with ads on, the hint menu offers
        // rewarded videos.
        if (!Singleton<MyApplication>.Instance.adsEnabled)
        {
            if (!HasEarnedInitialHint())
            {
                EarnInitialHint();
            }

            // Milestones are every 12th level: with 50 levels available it checks 12, 24, 36 and
            // 48, granting one hint per completed milestone not yet rewarded.
            for (int level = 12; level <= Singleton<MyApplication>.Instance.levelsAvailable; level += 12)
            {
                if (MadLevelManager.MadLevelProfile.IsCompleted("Level " + level))
                {
                    if (!HasEarnedHintForLevel(level))
                    {
                        EarnHintForLevel(level);
                    }
                }
            }
        }
    }

    void Load()
    {
        // Only keys that exist in PlayerPrefs are copied, so levels never unlocked stay absent
        // rather than present with 0.
        for (int i = 1; i <= Singleton<MyApplication>.Instance.levelsAvailable; i++)
        {
            if (PlayerPrefs.HasKey(unlockedHintsKey + i))
            {
                int value = PlayerPrefs.GetInt(unlockedHintsKey + i, 0);
                unlockedHints[unlockedHintsKey + i] = value;
            }
        }

        // The three fixed earned sources are read one by one; the level milestones follow in their
        // own loop.
        if (PlayerPrefs.HasKey(earnedHintsKey + earnedInitialKey))
        {
            int value = PlayerPrefs.GetInt(earnedHintsKey + earnedInitialKey, 0);
            earnedHints[earnedHintsKey + earnedInitialKey] = value;
        }
        if (PlayerPrefs.HasKey(earnedHintsKey + earnedBoughtKey))
        {
            int value = PlayerPrefs.GetInt(earnedHintsKey + earnedBoughtKey, 0);
            earnedHints[earnedHintsKey + earnedBoughtKey] = value;
        }
        if (PlayerPrefs.HasKey(earnedHintsKey + earnedCheatKey))
        {
            int value = PlayerPrefs.GetInt(earnedHintsKey + earnedCheatKey, 0);
            earnedHints[earnedHintsKey + earnedCheatKey] = value;
        }

        for (int i = 1; i <= Singleton<MyApplication>.Instance.levelsAvailable; i++)
        {
            if (PlayerPrefs.HasKey(earnedHintsKey + earnedLevelKey + i))
            {
                int value = PlayerPrefs.GetInt(earnedHintsKey + earnedLevelKey + i, 0);
                earnedHints[earnedHintsKey + earnedLevelKey + i] = value;
            }
        }

        DebugMessage();
    }

    void Save()
    {
        // Every entry in both tables is rewritten on each save, not just the changed key.
        foreach (string key in unlockedHints.Keys)
        {
            int value = unlockedHints[key];
            PlayerPrefs.SetInt(key, value);
        }
        foreach (string key in earnedHints.Keys)
        {
            int value = earnedHints[key];
            PlayerPrefs.SetInt(key, value);
        }

        // Flushes PlayerPrefs to disk so a change is not lost if the app stops right after it.
        PlayerPrefs.Save();

        DebugMessage();
    }

    public bool IsHintAvailableForLevel(int level)
    {
        // Hints exist from level 8 up to the last available level, so level 7 or a level past
        // levelsAvailable returns false.
        if(level >= 8 && level <= Singleton<MyApplication>.Instance.levelsAvailable)
        {
            return true;
        }

        return false;
    }

    public bool IsHintUnlockedForLevel(int level)
    {
        bool unlocked = false;

        // A missing key and a stored 0 both count as locked.
        if (unlockedHints.ContainsKey(unlockedHintsKey + level))
        {
            int value = unlockedHints[unlockedHintsKey + level];
            unlocked = value > 0;
        }

        return unlocked;
    }

    public bool UseHintForLevel(int level)
    {
        // Using an already unlocked level again costs nothing.
        if (IsHintUnlockedForLevel(level))
        {
            return true;
        }

        // Otherwise one hint is spent by adding the level's unlock entry, which lowers GetHints by
        // one; with none left, nothing changes and false is returned.
        if (GetHints() > 0)
        {
            UnlockHintForLevel(level);
            return true;
        }

        return false;
    }

    void UnlockHintForLevel(int level)
    {
        // The value is a flag, so it is always 1 no matter how often the level is reopened.
        unlockedHints[unlockedHintsKey + level] = 1;

        // Pushed before saving; the push is skipped if iCloud is not ready or has not yet reported
        // this key.
        UpdateCloudWithGameUnlockedHints(unlockedHintsKey + level, 1);

        Save();

        if (OnHintUnlocked != null)
        {
            OnHintUnlocked();
        }
    }

    /// <summary>
    /// Adds quantity to the counter for key and saves at once; AddHints alone leaves PlayerPrefs
    /// untouched.
    /// </summary>
    public void EarnHints(string key, int quantity)
    {
        AddHints(key, quantity);
        Save();
    }

    void AddHints(string key, int quantity)
    {
        // A key seen for the first time starts from 0, so two calls to EarnBoughtHint leave its
        // counter at 6.
        int hints = 0;
        if (earnedHints.ContainsKey(key))
        {
            hints = earnedHints[key];
        }
        earnedHints[key] = hints + quantity;

        // The cloud is given the new running total, not the increment, to match the larger-value
        // merge.
        UpdateCloudWithGameEarnedHints(key, hints + quantity);

        if (OnHintEarned != null)
        {
            OnHintEarned();
        }
    }

    public int GetHints()
    {
        int hints = 0;

        foreach (string key in earnedHints.Keys)
        {
            hints += earnedHints[key];
        }
        int unlocked = unlockedHints.Count;
       

        // Total earned minus the number of unlocked levels, floored at 0: initial 1 plus bought 3
        // with two levels unlocked gives 2, while five unlocks against four earned gives 0 rather
        // than -1.
        return Mathf.Max(hints - unlocked, 0);
    }

    public bool HasEarnedHintForLevel(int level)
    {
        bool earned = false;

        if(earnedHints.ContainsKey(earnedHintsKey + earnedLevelKey + level))
        {
            int value = earnedHints[earnedHintsKey + earnedLevelKey + level];
            earned = value > 0;
        }

        return earned;
    }

    public void EarnHintForLevel(int level)
    {
        AddHints(earnedHintsKey + earnedLevelKey + level, 1);
        Save();
    }

    public bool HasEarnedInitialHint()
    {
        bool earned = false;

        if (earnedHints.ContainsKey(earnedHintsKey + earnedInitialKey))
        {
            int value = earnedHints[earnedHintsKey + earnedInitialKey];
            earned = value > 0;
        }

        return earned;
    }
    public void EarnInitialHint()
    {
        AddHints(earnedHintsKey + earnedInitialKey, 1);
        Save();
    }

    public void EarnBoughtHint()
    {
        // One purchase adds three hints under the single bought key, so that counter accumulates
        // across purchases.
        AddHints(earnedHintsKey + earnedBoughtKey, 3);
        Save();
    }

    public void EarnCheatHint(int quantity)
    {
        AddHints(earnedHintsKey + earnedCheatKey, quantity);
        Save();
    }

    #region iCloud

    void SetupICloud()
    {
        // The manager and the tester both feed the same init and data handlers; only the manager
        // reports external store changes.
        iCloudManager.OnCloudInitAction += OnCloudInitAction;
        iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
        iCloudManager.OnStoreDidChangeExternally += OnStoreDidChangeExternally;

        iCloudTester.OnCloudInitAction += OnCloudInitAction;
        iCloudTester.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
    }

    void OnCloudInitAction(ISN_Result result)
    {
        // A failed init leaves iCloudInitialized false, so nothing is requested or pushed.
        if (result.IsSucceeded)
        {
            iCloudInitialized = true;

            // Every key that Load can read is requested; each answer arrives separately through
            // OnCloudDataReceivedAction.
            for (int i = 1; i <= Singleton<MyApplication>.Instance.levelsAvailable; i++)
            {
                ISN_Singleton<iCloudManager>.Instance.requestDataForKey(unlockedHintsKey + i);
            }

            ISN_Singleton<iCloudManager>.Instance.requestDataForKey(earnedHintsKey + earnedInitialKey);
            ISN_Singleton<iCloudManager>.Instance.requestDataForKey(earnedHintsKey + earnedBoughtKey);
            ISN_Singleton<iCloudManager>.Instance.requestDataForKey(earnedHintsKey + earnedCheatKey);

            for (int i = 1; i <= Singleton<MyApplication>.Instance.levelsAvailable; i++)
            {
                ISN_Singleton<iCloudManager>.Instance.requestDataForKey(earnedHintsKey + earnedLevelKey + i);
            }
        }
    }

    void OnCloudDataReceivedAction(iCloudData data)
    {
        // Keys are routed by prefix; neither prefix begins with the other, so the order of the
        // branches does not matter.
        if (data.key.StartsWith(unlockedHintsKey))
        {
            bool added = false;

            if (!data.IsEmpty)
            {
                try
                {
                    // The cloud holds floats and the cast truncates, so 1.0 becomes 1.
                    int data_value = (int)data.floatValue;

                    // Recording the cloud value first gives later pushes something to compare
                    // against.
                    iCloudUnlockedHints[data.key] = data_value;
                    UpdateGameWithCloudUnlockedHints(data.key, data_value);

                    added = true;
                }
                catch (System.Exception e)
                {
                    Debug.Log("Error parsing iCloud key: " + data.key + " (" + e.Message + ")");
                }
            }

            // An empty or unreadable cloud entry is recorded as 0, then the local value is pushed,
            // which only goes out if it is above 0.
            if (!added)
            {
                iCloudUnlockedHints[data.key] = 0;
                UpdateCloudWithGameUnlockedHints(data.key);
            }
        }
        else if (data.key.StartsWith(earnedHintsKey))
        {
            bool added = false;

            if (!data.IsEmpty)
            {
                try
                {
                    int data_value = (int)data.floatValue;

                    iCloudEarnedHints[data.key] = data_value;
                    UpdateGameWithCloudEarnedHints(data.key, data_value);

                    added = true;
                }
                catch (System.Exception e)
                {
                    Debug.Log("Error parsing iCloud key: " + data.key + " (" + e.Message + ")");
                }
            }

            if (!added)
            {
                iCloudEarnedHints[data.key] = 0;
                UpdateCloudWithGameEarnedHints(data.key);
            }
        }
    }

    /// <summary>
    /// Each changed entry goes through the single-key handler, so it is merged the same way as a
    /// requested one.
    /// </summary>
    void OnStoreDidChangeExternally(List<iCloudData> changedData)
    {
        foreach (iCloudData entry in changedData)
        {
            OnCloudDataReceivedAction(entry);
        }
    }

    void UpdateGameWithCloudUnlockedHints(string key, int unlockedValue)
    {
        int value = 0;

        if (unlockedHints.ContainsKey(key))
        {
            value = unlockedHints[key];
        }

        // The larger value wins: a cloud count of 3 over a local 1 replaces it and saves, while a
        // smaller cloud count leaves local data as it is.
        if (unlockedValue > value)
        {
            unlockedHints[key] = unlockedValue;
            Save();
        }
    }

    void UpdateCloudWithGameUnlockedHints(string key)
    {
        int value = 0;

        if (unlockedHints.ContainsKey(key))
        {
            value = unlockedHints[key];
        }

        UpdateCloudWithGameUnlockedHints(key, value);
    }

    void UpdateCloudWithGameUnlockedHints(string key, int unlockedValue)
    {
        if (iCloudInitialized)
        {
            // Keys the cloud has not answered for are skipped, so nothing is written before the
            // cloud value is known and compared.
            if (iCloudUnlockedHints.ContainsKey(key))
            {
                int value = iCloudUnlockedHints[key];
                // Only a strictly larger local value is written, so counts in the cloud never go
                // down through this path.
                if (unlockedValue > value)
                {
                    iCloudUnlockedHints[key] = unlockedValue;
                    ISN_Singleton<iCloudManager>.Instance.setFloat(key, unlockedValue);
                }
            }
        }
    }


    void UpdateGameWithCloudEarnedHints(string key, int earnedValue)
    {
        int value = 0;

        if (earnedHints.ContainsKey(key))
        {
            value = earnedHints[key];
        }

        if (earnedValue > value)
        {
            earnedHints[key] = earnedValue;
            Save();
        }
    }

    void UpdateCloudWithGameEarnedHints(string key)
    {
        int value = 0;

        if (earnedHints.ContainsKey(key))
        {
            value = earnedHints[key];
        }

        UpdateCloudWithGameEarnedHints(key, value);
    }

    void UpdateCloudWithGameEarnedHints(string key, int earnedValue)
    {
        if (iCloudInitialized)
        {
            if (iCloudEarnedHints.ContainsKey(key))
            {
                int value = iCloudEarnedHints[key];
                if (earnedValue > value)
                {
                    iCloudEarnedHints[key] = earnedValue;
                    ISN_Singleton<iCloudManager>.Instance.setFloat(key, earnedValue);
                }
            }
        }
    }

    #endregion

    void DebugMessage()
    {
        string message = string.Empty;

        message += "*** HINTS  ***\n";
        foreach (string key in earnedHints.Keys)
        {
            message += key + " - " + earnedHints[key] + "\n";
        }
        message += "*** LEVELS ***\n";
        foreach (string key in unlockedHints.Keys)
        {
            // Keys already carry their prefix and number, so a line reads like Level unlockedhint5
            // - 1.
            message += "Level " + key + " - " + unlockedHints[key] + "\n";
        }

        Debug.Log(message);
    }

    /// <summary>
    /// Deletes every known key from PlayerPrefs and empties both tables; the iCloud mirrors and
    /// store are left alone, so a later cloud reply with a higher value brings counts back.
    /// </summary>
    public void Reset()
    {
        PlayerPrefs.DeleteKey(earnedHintsKey + earnedInitialKey);
        PlayerPrefs.DeleteKey(earnedHintsKey + earnedBoughtKey);
        PlayerPrefs.DeleteKey(earnedHintsKey + earnedCheatKey);
        for (int i = 1; i <= Singleton<MyApplication>.Instance.levelsAvailable; i++)
        {
            PlayerPrefs.DeleteKey(unlockedHintsKey + i);
            PlayerPrefs.DeleteKey(earnedHintsKey + earnedLevelKey + i);
        }

        unlockedHints = new Dictionary<string, int>();
        earnedHints = new Dictionary<string, int>();

        // With both tables empty, this only flushes the deletions and logs.
        Save();
    }

    public void ClearCloudData()
    {
        // Clears each cloud key by writing a null string, covering the same key set that Reset
        // deletes locally.
        ISN_Singleton<iCloudManager>.Instance.setString(earnedHintsKey + earnedInitialKey, null);
        ISN_Singleton<iCloudManager>.Instance.setString(earnedHintsKey + earnedBoughtKey, null);
        ISN_Singleton<iCloudManager>.Instance.setString(earnedHintsKey + earnedCheatKey, null);
        for (int i = 1; i <= Singleton<MyApplication>.Instance.levelsAvailable; i++)
        {
            ISN_Singleton<iCloudManager>.Instance.setString(unlockedHintsKey + i, null);
            ISN_Singleton<iCloudManager>.Instance.setString(earnedHintsKey + earnedLevelKey + i, null);
        }

        // With the mirrors emptied, no push happens for a key until the cloud answers for it
        // again.
        iCloudUnlockedHints = new Dictionary<string, int>();
        iCloudEarnedHints = new Dictionary<string, int>();
    }
}
