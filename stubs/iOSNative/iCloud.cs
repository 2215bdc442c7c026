// Stand-in for the iOS Native plug-in's iCloud key-value store (ISN_Singleton, iCloudManager,
// iCloudTester, iCloudData, ISN_Result) and its URL check (IOSSharedApplication,
// ISN_CheckUrlResult). The store is icloud.txt in the data folder, one "key<TAB>value" a line,
// read fresh and written on each change, so that it outlives local progress and a restart as
// the cloud does. Answers come at once, inside the call. Written from the game's calls
// (PlayerController, HintController, MyApplication, LevelSelectController).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class ISN_Singleton<T> where T : ISN_Singleton<T>, new()
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null) instance = new T();
            return instance;
        }
    }
}

public class ISN_Result
{
    public bool IsSucceeded { get; internal set; }
}

public class ISN_CheckUrlResult : ISN_Result { }

public class IOSSharedApplication : ISN_Singleton<IOSSharedApplication>
{
    // The URL schemes of the apps installed here: none, but for a test's own call.
    static readonly HashSet<string> installed = new HashSet<string>();

    public static event Action<ISN_CheckUrlResult> OnUrlCheckResultAction;

    public static void InstallAppForTest(string scheme) { installed.Add(scheme); }

    // Answers whether an installed app opens the URL.
    public void CheckUrl(string url)
    {
        bool opens = installed.Contains(url.Split(':')[0]);
        if (OnUrlCheckResultAction != null) OnUrlCheckResultAction(new ISN_CheckUrlResult { IsSucceeded = opens });
    }
}

public class iCloudData
{
    public string key { get; }
    public string stringValue { get; }

    internal iCloudData(string key, string stringValue)
    {
        this.key = key;
        this.stringValue = stringValue;
    }

    public bool IsEmpty { get { return string.IsNullOrEmpty(stringValue); } }

    // Throws when the text is not a number.
    public float floatValue { get { return float.Parse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture); } }
}

public class iCloudManager : ISN_Singleton<iCloudManager>
{
    public static event Action<ISN_Result> OnCloudInitAction;
    public static event Action<iCloudData> OnCloudDataReceivedAction;

    // Never fired: no other device changes the store here.
    public static event Action<List<iCloudData>> OnStoreDidChangeExternally;

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "icloud.txt"); } }

    public void init()
    {
        Debug.Log("iCloud: initialised");
        if (OnCloudInitAction != null) OnCloudInitAction(new ISN_Result { IsSucceeded = true });
    }

    public void requestDataForKey(string key)
    {
        PlayerPrefs.ReadPairs(FilePath).TryGetValue(key, out string value);
        if (OnCloudDataReceivedAction != null) OnCloudDataReceivedAction(new iCloudData(key, value));
    }

    public void setFloat(string key, float value) { setString(key, value.ToString(CultureInfo.InvariantCulture)); }

    // A null value removes the key.
    public void setString(string key, string value)
    {
        Dictionary<string, string> values = PlayerPrefs.ReadPairs(FilePath);
        if (value == null) values.Remove(key);
        else values[key] = value;
        PlayerPrefs.WritePairs(FilePath, values);
    }
}

// The plug-in's editor tester: its events are never fired here.
public static class iCloudTester
{
    public static event Action<ISN_Result> OnCloudInitAction;
    public static event Action<iCloudData> OnCloudDataReceivedAction;
}
