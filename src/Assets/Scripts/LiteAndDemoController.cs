/*
 * Backs the message scene for demo and lite builds. Start logs a page view. Each button handler
 * logs an event, then returns to level select after the fader's delay or opens a store page;
 * Subscribe only logs.
 */
#region

using System.Collections;
using UnityEngine;

#endregion

public class LiteAndDemoController : MonoBehaviour {
    void Start() {
        // The page name logged here is fixed, whichever build opened the scene.
        Singleton<MyApplication>.Instance.logController.LogPageView("Demo Message");
    }

    public void GoToLevelSelect() {
        Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Sair");
        var delay = Singleton<MyApplication>.Instance.fader.FadeIn();
        // The scene load waits for the delay that FadeIn returns, as it does in level select.
        StartCoroutine(DelayedGoToLevelSelect(delay));
    }

    IEnumerator DelayedGoToLevelSelect(float delay) {
        yield return new WaitForSeconds(delay);
        MadLevelManager.MadLevel.LoadLevelByName("Level Select");
    }

    public void Subscribe() {
        // Only logs the tap; nothing else happens.
        Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Subscribe");
    }



    public void GetFullVersion() {
        Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Get Full Version");
        // GetFullVersion and DownloadForIOS open the same store page under different event names.
        Application.OpenURL("https://itunes.apple.com/app/id0000000000");
    }

    public void DownloadForIOS() {
        Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Download for iOS");
        Application.OpenURL("https://itunes.apple.com/app/id0000000000");
    }

    public void DownloadForAndroid() {
        Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Download for Android");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.puzzlegame");
    }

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
}
