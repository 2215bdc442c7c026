/*
 * Wraps Unity Ads video placements and a Google Mobile Ads bottom banner. ShowVideoAd and
 * ShowRewardedVideoAd first check that their placement is ready. If it is, they store the caller's
 * callback and data and start playback. HandleShowResult then clears the showing flag, logs the
 * outcome and hands the result and the stored data back to the caller. Only one callback and data
 * pair is held at a time.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;

public class AdsController : MonoBehaviour 
{
	private bool isShowingVideoAd = false;
	/// <summary>
	/// Set only when a show actually starts. A later successful show call overwrites the callback
	/// and data of an earlier one.
	/// </summary>
	private Action<ShowResult, System.Object> resultCallback;
	private System.Object callbackData;

	void Awake()
	{
		Advertisement.debugMode = true;
		Debug.Log("INIT Advertisement.IsReady: " + Advertisement.IsReady("rewardedVideo"));
      
	}

	public void ShowBannerAd()
	{
		string tempId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
		var bannerAd = new BannerView(tempId, AdSize.SmartBanner, AdPosition.Bottom);

		AdRequest request = new AdRequest.Builder ()
			.Build ();
		
		bannerAd.LoadAd (request);		
	}

	public bool ShowVideoAd(Action<ShowResult, System.Object> callback, System.Object data)
	{
		// When the placement is not ready, the method returns false and the stored callback is
		// left untouched, so nothing is called back for this request.
		if (Advertisement.IsReady("video")) 
		{
			this.resultCallback = callback;
			this.callbackData = data;
			var options = new ShowOptions { resultCallback = this.HandleShowResult };
			Advertisement.Show("video", options);
			this.isShowingVideoAd = true;
			return true;
		}
		else
		{
			this.isShowingVideoAd = false;
			return false;
		}
	}

	public bool ShowRewardedVideoAd(Action<ShowResult, System.Object> callback, System.Object data)
	{
		Advertisement.debugMode = true;

		Debug.Log("Advertisement.IsReady: " + Advertisement.IsReady("rewardedVideo"));
      
		if (Advertisement.IsReady("rewardedVideo")) 
		{
			this.resultCallback = callback;
			this.callbackData = data;
			ShowOptions options = new ShowOptions { resultCallback = this.HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
			this.isShowingVideoAd = true;
			return true;
		}
		else
		{
			this.isShowingVideoAd = false;
			return false;
		}

	}

	/// <summary>
	/// Passed to Unity Ads through ShowOptions. It runs once per show with Finished, Skipped or
	/// Failed, and the caller's callback receives every outcome, not only Finished.
	/// </summary>
	private void HandleShowResult(ShowResult result)
	{
		this.isShowingVideoAd = false;

		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			break;
		case ShowResult.Skipped:
			Debug.Log ("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown.");
			break;
		default:
			break;
		}
		if (this.resultCallback != null)
		{
			resultCallback(result, callbackData);
		}
	}
}
