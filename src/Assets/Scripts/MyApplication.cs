/*
 * Holds the application-wide flags and references to the shared controllers that other scripts
 * reach through Singleton<MyApplication>.Instance. Awake caps the frame rate at 60 and picks
 * auto-rotation for screens over 7 inches diagonally, portrait otherwise. It then shows the fader
 * and fades it out after half a second. Start initializes iCloud and shows the banner ad.
 */
#region

using UnityEngine;

#endregion

public class MyApplication : Singleton<MyApplication> {
    public string version;
    public bool isDemo;
    public bool isLite;
    public bool adsEnabled;
    public bool dontSendScores;
    public SoundController soundController;
    public LogController logController;
    public Fader fader;
    public Rate rate;
    public PlayerController player;
    public LeaderboardController leaderboardController;
    public HintController hintController;
    public IAPController iAPController;
    public AdsController adsController;
    public int levelsAvailable = 100;



    #region Singleton

    /// <summary>
    /// Being protected, the constructor cannot be called with new outside this class or a subclass.
    /// </summary>
    protected MyApplication() {}

    #endregion

    #region Wake Up

    // this doesn't need to do anything
    // just the method call
    public void WakeUp() {}

    #endregion

    #region Setup

    void Awake() {
        // set Application settings
        Application.targetFrameRate = 60;
        if (ScreenInches() > 7) {
            Screen.orientation = ScreenOrientation.AutoRotation;
        } else {
            Screen.orientation = ScreenOrientation.Portrait;
        }
        Screen.fullScreen = false;

        // fade
        fader.Show();
        fader.FadeOutAfterDelay(0.5f);
    }

    void Start() {
        ISN_Singleton<iCloudManager>.Instance.init();

        //Show Ads
        adsController.ShowBannerAd();
    }

    public float ScreenInches() {
        float screenWidthSquare = Screen.width * Screen.width;
        float screenHeightSquare = Screen.height * Screen.height;
        float screenSizeSquare = screenWidthSquare + screenHeightSquare;
        float screenSize = Mathf.Sqrt(screenSizeSquare);
        // The pixel diagonal divided by dots per inch. A 1080x1920 screen at 440 dpi gives about
        // 2203 / 440, roughly 5.0 inches, so portrait. A dpi of 0 gives infinity, which counts as
        // over 7.
        float inches = screenSize / Screen.dpi;
        return inches;
    }

    #endregion
}
