/*
 * Sends events and page views to both Unity Analytics and Google Analytics. Each Google hit
 * carries custom dimension 1, set from whether the player came from the lite build. A dry-run
 * flag, loaded from PlayerPrefs in Awake and saved by SetDryRunForever, turns every logging call
 * into a no-op. The integer and label-less LogEvent overloads both funnel into the string
 * overload, where an empty label means no label is sent.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

public class LogController : MonoBehaviour {
    const string dryRunForeverKey = "DryRunForever";

    public GoogleAnalyticsV4 googleAnalyticsPrefab;

    public bool dryRun;

    [HideInInspector]
    public GoogleAnalyticsV4 googleAnalytics;

    void Awake() {
        // load dry run / from storage / default no
        dryRun = PlayerPrefs.GetInt(dryRunForeverKey, 0) == 1 ? true : false;

        // start google analytics
        googleAnalytics = Instantiate(googleAnalyticsPrefab);
        // The Google Analytics object is a child of this object, so it is destroyed along with it.
        googleAnalytics.transform.SetParent(gameObject.transform);
    }

    #region Events

    public void LogEvent(string category, string action) {
        LogEvent(category, action, string.Empty);
    }

    public void LogEvent(string category, string action, int level) {
        // Zero or negative levels are logged without a label, e.g. level 0 sends only the category
        // and action.
        if (level > 0) {
            LogEvent(category, action, level.ToString());
        } else {
            LogEvent(category, action, string.Empty);
        }
    }

    public void LogEvent(string category, string action, string label) {
        if (!dryRun) {
            string cameFromLite = "Não";
            if (Singleton<MyApplication>.Instance.player.CameFromLite()) {
                cameFromLite = "Sim";
            }

            // Unity Analytics
            if (!string.IsNullOrEmpty(label)) {
                // Unity Analytics uses the action as the event name and does not receive the
                // category.
                UnityEngine.Analytics.Analytics.CustomEvent(action, new Dictionary<string, object> {
                    { "label", label }
                });
            } else {
                UnityEngine.Analytics.Analytics.CustomEvent(action, null);
            }

            // Google Analytics
            if (!string.IsNullOrEmpty(label)) {
                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(category).SetEventAction(action).SetEventLabel(label).SetCustomDimension(1, cameFromLite));
            } else {
                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(category).SetEventAction(action).SetCustomDimension(1, cameFromLite));
            }
        }
    }

    public void LogPageView(string page) {
        if (!dryRun) {
            string cameFromLite = "Não";
            if (Singleton<MyApplication>.Instance.player.CameFromLite()) {
                cameFromLite = "Sim";
            }

            // Unity Analytics
            UnityEngine.Analytics.Analytics.CustomEvent("PageView - " + page, null);
            // Google Analytics
            googleAnalytics.LogScreen(new AppViewHitBuilder().SetScreenName(page).SetCustomDimension(1, cameFromLite));
        }
    }

    #endregion

    #region Testing

    public void SetDryRunForever(bool dryRunForever) {
        dryRun = dryRunForever;
        // Saved at once so the setting survives a restart.
        PlayerPrefs.SetInt(dryRunForeverKey, dryRun ? 1 : 0);
        PlayerPrefs.Save();
    }

    #endregion
}
