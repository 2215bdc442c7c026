/*
 * At Start, creates a banner ad anchored to the bottom of the screen and loads it with a request
 * that registers the simulator as a test device.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class TestScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        RequestBanner ();
	}
	
	public void RequestBanner() {
        string adUnitId = "YOUR_AD_UNIT_ID";

        BannerView bannerView = new BannerView (adUnitId, AdSize.Banner, AdPosition.Bottom);

        AdRequest request = new AdRequest.Builder ()
                        .AddTestDevice ("SIMULATOR")
                        .Build ();

        // Load the banner with the request.
        bannerView.LoadAd (request);
    }

    void Update() {
    }
}
