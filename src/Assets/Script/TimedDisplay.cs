/*
 * Shows a Text for a set time after SetVisible(true): it fades in, stays fully opaque, then fades
 * out, with alpha recomputed each frame from the time elapsed. Every child Image copies the text's
 * full colour, so they fade along with it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimedDisplay : MonoBehaviour {

    public Text text;
    public float fadeInDuration = 0f;
    public float fadeOutDuration = 0f;
    public float visibleDuration = 1f;

    /// <summary>
    /// -1000 puts the start far in the past, so Update sees a finished run and keeps the text
    /// hidden.
    /// </summary>
    private float startTime = -1000;

    public void Awake() {
        SetVisible (false);
    }

    public void SetVisible(bool visible) {
        if (!visible) {
            text.color = ColorWithAlpha(text.color, 0f);
            SetChildrenColor ();
            startTime = -1000;
        } else {
            // Calling this again while the text is showing restarts the timing from now.
            startTime = Time.time;
        }
    }

    void Update () {
        float timeSinceStart = Time.time - startTime;
        // With fade in 0.5, visible 1 and fade out 0.5, alpha is 0.5 at 0.25 s, 1 from 0.5 to 1.5
        // s, 0.5 at 1.75 s, and 0 after 2 s.
        if (timeSinceStart > (fadeInDuration + visibleDuration + fadeOutDuration)) {
            // make sure object is hidden
            text.color = ColorWithAlpha(text.color, 0f);
        } else if (timeSinceStart <= fadeInDuration) {
            // fade in
            text.color = ColorWithAlpha(text.color, Mathf.Lerp(0f, 1f, timeSinceStart/fadeInDuration));
        } else if (timeSinceStart <= fadeInDuration + visibleDuration) {
            // make sure object is fully visible
            text.color = ColorWithAlpha(text.color, 1f);
        } else if (timeSinceStart <= fadeInDuration + visibleDuration + fadeOutDuration) {
            // fade out
            text.color = ColorWithAlpha(text.color, Mathf.Lerp(1f, 0f, (timeSinceStart - fadeInDuration - visibleDuration)/fadeOutDuration));
        }

        SetChildrenColor ();
    }

    private void SetChildrenColor() {
        Image[] children = gameObject.GetComponentsInChildren<Image> ();

        foreach (Image child in children) {
            child.color = text.color;
        }
    }

    private Color ColorWithAlpha(Color color, float alpha) {
        return new Color (color.r, color.g, color.b, alpha);
    }
}
