// Stand-in for the ad services: Google Mobile Ads (GoogleMobileAds.Api: banners) and Unity Ads
// (UnityEngine.Advertisements: video ads). No ad is ever fetched: a banner load is printed, and
// a video placement is ready only when a test's own call made it ready, with the result it is
// to report. Written from the game's calls (AdsController, TestScript, HintMenu).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize("Banner");
        public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

        internal readonly string name;

        AdSize(string name) { this.name = name; }
    }

    public enum AdPosition { Bottom }

    public class AdRequest
    {
        internal readonly List<string> testDevices;

        AdRequest(List<string> testDevices) { this.testDevices = testDevices; }

        public class Builder
        {
            readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId) { testDevices.Add(deviceId); return this; }
            public AdRequest Build() { return new AdRequest(new List<string>(testDevices)); }
        }
    }

    public class BannerView
    {
        readonly string adUnitId;
        readonly AdSize adSize;
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.adSize = adSize;
            this.position = position;
        }

        // Prints e.g. "Banner ad requested: unit YOUR_AD_UNIT_ID, size Banner, position Bottom, test devices SIMULATOR".
        public void LoadAd(AdRequest request)
        {
            string text = "Banner ad requested: unit " + adUnitId + ", size " + adSize.name + ", position " + position;
            if (request.testDevices.Count > 0) text += ", test devices " + string.Join(" ", request.testDevices);
            Debug.Log(text);
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool debugMode;

        // The placements a test made ready, with the result each is to report.
        static readonly Dictionary<string, ShowResult> ready = new Dictionary<string, ShowResult>();

        public static bool IsReady(string placementId)
        {
            return placementId != null && ready.ContainsKey(placementId);
        }

        // Shows the placement once: the result comes to options.resultCallback on the next frame,
        // Failed when the placement was not ready.
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = ShowResult.Failed;
            if (IsReady(placementId))
            {
                result = ready[placementId];
                ready.Remove(placementId);
                Debug.Log("Unity Ads: showing " + placementId);
            }
            else
            {
                Debug.Log("Unity Ads: " + placementId + " is not ready");
            }
            if (options != null && options.resultCallback != null) Engine.Later(() => options.resultCallback(result));
        }

        // Test switch: the next Show of this placement happens and reports this result.
        public static void MakeReadyForTest(string placementId, ShowResult result)
        {
            ready[placementId] = result;
        }
    }
}
