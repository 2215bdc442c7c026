/*
 * Records the running version as rated in PlayerPrefs, then opens the store page on iPhone or the
 * Android store page on every other platform. HasRatedThisVersion compares that stored version
 * with the running one, and reads an empty string when nothing is stored.
 */
using UnityEngine;

public class Rate : MonoBehaviour {

    public string androidAppBundle;
    public string iOSAppId;

    private const string PlayerRatedKey = "RatedVersion";

    public void RateApp() {
        PlayerPrefs.SetString (PlayerRatedKey, Singleton<MyApplication>.Instance.version);
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            OpenIOSRate();
        } else {
            OpenAndroidRate();
        }
    }

    public bool HasRatedThisVersion() {
        return Singleton<MyApplication>.Instance.version.Equals (RatedVersion ());
    }

    public string RatedVersion() {
        return PlayerPrefs.GetString (PlayerRatedKey, string.Empty);
    }

    public void OpenAndroidRate() {
        Application.OpenURL ("https://play.google.com/store/apps/details?id=" + androidAppBundle);
    }

    public void OpenIOSRate() {
        Application.OpenURL ("https://itunes.apple.com/app/id" + iOSAppId);
    }
}
