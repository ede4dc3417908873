/*
 * Start boots the game once: it initializes the SaveScore, GameManager, CustomizationManager,
 * AudioManager and MissionManager singletons in that fixed order, then loads the menu scene. When
 * the ad event string reports a failed load, the handler falls back to ShowAd, which loads an ad
 * only when SaveScore does not report ads as disabled.
 */
using System;

using UnityEngine;

public class MainManager : Singleton<MainManager> {

	void Start () {
		Singleton<SaveScore>.Instance.Initialize();
		Singleton<GameManager>.Instance.Initialize();
		Singleton<CustomizationManager>.Instance.Initialize();
		Singleton<AudioManager>.Instance.Initialize();
		Singleton<MissionManager>.Instance.Initialize();
		Application.LoadLevel(Constants.MENU_SCREEN_SCENE_NUMBER);
}

    void onAppLovinEventReceived(string ev)
    {
		if (ev.Contains("DISPLAYEDINTER"))
        {
			//Ad interstitial displayed
        }
		else if (ev.Contains("HIDDENINTER"))
        {
			//Ad interstitial  dismissed


        }
		else if (ev.Contains("LOADEDINTER"))
        { 
			//Ad interstitial loaded
			Debug.Log("loaded!");

        }
		else if (string.Equals(ev, "LOADINTERFAILED"))
        {
			// This branch needs an exact match, while the branches above only check for a
			// substring.
			Debug.Log("failed!");

			ShowAdMobAd();

		}
	}

	public void ShowAd(){
		if(!Singleton<SaveScore>.Instance.DisableAds){
			AdsHandler.Instance.LoadAd();
		}
	}
	public void ShowAdMobAd(){
		ShowAd ();

	}
}
