/*
 * Writes a PlayerPrefs value at Start, then waits ten Update frames before initialising and
 * loading an interstitial ad, skipped when the stored DisableAds value is 1.
 */
using UnityEngine;

public class ShowAds : MonoBehaviour {
	
	int framesWaited;
	bool waitingToStartAds;
	void Start () {
		PlayerPrefs.SetInt ("ShowAdsBool", 2);
		waitingToStartAds = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (waitingToStartAds)
		{
			framesWaited++;
			if (framesWaited == 10)
			{
				framesWaited = 0;
				waitingToStartAds = false;
				if (PlayerPrefs.GetInt("DisableAds") != 1)
				{
					AdmobAd.Instance ().Init ("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
					AdmobAd.Instance ().LoadInterstitialAd ();
				}
			}
		}
	}
}
