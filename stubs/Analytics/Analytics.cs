// Stand-in for the analytics services: Unity Analytics (UnityEngine.Analytics.Analytics.CustomEvent)
// and the Google Analytics plug-in (GoogleAnalyticsV4, EventHitBuilder, AppViewHitBuilder).
// Nothing is sent anywhere: each event or screen is printed with the fields that were set.
// Written from the game's calls (LogController), not from the makers' sources.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        // Prints e.g. "Unity Analytics: Selecionou Level {label: 1}".
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            StringBuilder text = new StringBuilder("Unity Analytics: " + customEventName);
            if (eventData != null)
            {
                List<string> fields = new List<string>();
                foreach (KeyValuePair<string, object> pair in eventData) fields.Add(pair.Key + ": " + pair.Value);
                text.Append(" {" + string.Join(", ", fields) + "}");
            }
            Debug.Log(text.ToString());
        }
    }
}

// The Google Analytics tracker; the game instantiates a prefab of it.
public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void LogEvent(EventHitBuilder builder)
    {
        Debug.Log("Google Analytics event:" + builder.Fields());
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        Debug.Log("Google Analytics screen:" + builder.Fields());
    }

    // " dimension1=Não dimension2=..." in index order.
    internal static string Dimensions(SortedDictionary<int, string> dimensions)
    {
        StringBuilder text = new StringBuilder();
        foreach (KeyValuePair<int, string> pair in dimensions) text.Append(" dimension" + pair.Key + "=" + pair.Value);
        return text.ToString();
    }
}

public class EventHitBuilder
{
    string category, action, label;
    readonly SortedDictionary<int, string> dimensions = new SortedDictionary<int, string>();

    public EventHitBuilder SetEventCategory(string eventCategory) { category = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { action = eventAction; return this; }
    public EventHitBuilder SetEventLabel(string eventLabel) { label = eventLabel; return this; }
    public EventHitBuilder SetCustomDimension(int index, string value) { dimensions[index] = value; return this; }

    // " category=Interação action=Selecionou Level label=1 dimension1=Não", only the fields set.
    internal string Fields()
    {
        StringBuilder text = new StringBuilder();
        if (category != null) text.Append(" category=" + category);
        if (action != null) text.Append(" action=" + action);
        if (label != null) text.Append(" label=" + label);
        return text + GoogleAnalyticsV4.Dimensions(dimensions);
    }
}

public class AppViewHitBuilder
{
    string screenName;
    readonly SortedDictionary<int, string> dimensions = new SortedDictionary<int, string>();

    public AppViewHitBuilder SetScreenName(string name) { screenName = name; return this; }
    public AppViewHitBuilder SetCustomDimension(int index, string value) { dimensions[index] = value; return this; }

    // " Level Select dimension1=Não", only the fields set.
    internal string Fields()
    {
        return (screenName != null ? " " + screenName : "") + GoogleAnalyticsV4.Dimensions(dimensions);
    }
}
