/*
 * Shows the player's all-levels rank as a menu badge, or a greyed prompt to finish every level
 * when no rank is stored. The menu fades it through SetAlpha. Tapping it fades the screen and then
 * loads the End scene after the duration the fade reports.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MadLevelManager;

public class Rank : MonoBehaviour {

    public Image effect;
    public Image shine;
    public Image block;
    public Text text;
    public Button button;

    private int rank;
    private float alpha = 1f;

    // Use this for initialization
    void Start () {
        rank = Singleton<MyApplication>.Instance.player.GetCompletedAllLevelsRank ();
        // A stored rank above 0 is shown as "#" plus the number, and the button stays off while
        // End is the current level.
        if (rank > 0) {
            text.text = "#" + rank.ToString();
            button.enabled = MadLevel.currentLevelName != "End";
        } else {
            effect.gameObject.SetActive (false);
            shine.gameObject.SetActive (false);
            // Only RGB is replaced; the existing alpha is kept so that fading by SetAlpha still
            // applies.
            block.color = new Color (0.54901960784313725490196078431373f, 0.54901960784313725490196078431373f, 0.54901960784313725490196078431373f, block.color.a);

            text.text = "COMPLETE\nALL LEVELS";
            text.fontSize = 45;
            text.color = new Color (0.31372549019607843137254901960784f, 0.31372549019607843137254901960784f, 0.31372549019607843137254901960784f, text.color.a);

            button.enabled = false;
        }
    }

    // for interpolation between menu's selection changes
    public void SetAlpha(float newAlpha) {
        // Keeps each graphic's colour and sets only its alpha, so the greyed look from Start
        // survives fading.
        alpha = newAlpha;

        text.color = new Color (text.color.r, text.color.g, text.color.b, alpha);
        block.color = new Color (block.color.r, block.color.g, block.color.b, alpha);
        shine.color = new Color (shine.color.r, shine.color.g, shine.color.b, alpha);
        effect.color = new Color (effect.color.r, effect.color.g, effect.color.b, alpha);
    }

    public float GetAlpha() {
        return alpha;
    }

    public void GoToEndScene() {
        Singleton<MyApplication>.Instance.logController.LogEvent ("Interação", "Clicou no Rank");
        // FadeIn returns how long the fade takes, and the scene load waits that long.
        float fadeDelay = Singleton<MyApplication>.Instance.fader.FadeIn ();
        StartCoroutine (DelayedGoToEndScene (fadeDelay));
    }

    IEnumerator DelayedGoToEndScene(float delay) {
        yield return new WaitForSeconds (delay);
        MadLevelManager.MadLevel.LoadLevelByName ("End");
    }

    public void ButtonClick() {
        Singleton<MyApplication>.Instance.soundController.PlayClickSound();
    }

    public void ButtonClickUp() {
        Singleton<MyApplication>.Instance.soundController.PlayClickSoundUp();
    }

    public void ButtonClickDown() {
        Singleton<MyApplication>.Instance.soundController.PlayClickSoundDown();
    }
}
