// Stand-in for the ad plug-ins (the ad handler and the interstitial ad network): each request is logged and
// counted in public counters. No ad is shown and nothing is credited.
using UnityEngine;

public class AdsHandler {

	public static readonly AdsHandler Instance = new AdsHandler();

	public int LoadAdRequests;

	public void LoadAd () {
		LoadAdRequests++;
		Debug.Log("Ad requested (stand-in: none shown)");
	}
}

public class AdmobAd {

	static readonly AdmobAd instance = new AdmobAd();

	public static AdmobAd Instance () {
		return instance;
	}

	public string AdUnitId;
	public int InitRequests;
	public int InterstitialRequests;

	public void Init (string adUnitId) {
		AdUnitId = adUnitId;
		InitRequests++;
		Debug.Log("Interstitial ads initialised for " + adUnitId + " (stand-in)");
	}

	public void LoadInterstitialAd () {
		InterstitialRequests++;
		Debug.Log("Interstitial ad requested (stand-in: none shown)");
	}
}
