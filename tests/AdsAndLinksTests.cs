using System;
using System.Net;
using System.Threading;
using Bus_UI;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Events;
using Xunit;
using static Tests.MenuTests;

namespace Tests
{
	public class AdsAndLinksTests : GameTest
	{
		readonly HouseAdServer server = new HouseAdServer();

		public override void Dispose()
		{
			WWW.Proxy = null;
			server.Dispose();
			base.Dispose();
		}

		/// <summary>WWW runs in real time: frames with a short sleep until cond holds.</summary>
		static bool Wait(Func<bool> cond, int frames = 3000) { return EngineHost.RunUntil(() => { Thread.Sleep(2); return cond(); }, frames); }

		// ---- job 21: ads ----

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AdButtonAndInterstitialAskForAdsUnlessBoughtOff(bool adsOff)
		{
			StartGame();
			SaveScore.Instance.DisableAds = adsOff;
			// Counts are read after StartGame, so the assertions measure only what the click and
			// the ShowAds object ask for.
			int ads = AdsHandler.Instance.LoadAdRequests, interstitials = AdmobAd.Instance().InterstitialRequests;
			Click(Make<ShowAdButton>("Show ad"));
			Assert.Equal(ads + (adsOff ? 0 : 1), AdsHandler.Instance.LoadAdRequests);

			Make<ShowAds>("Ads");
			// The interstitial request must not appear within 9 frames but must by frame 29, which
			// pins its delay.
			EngineHost.Frames(9);
			Assert.Equal(interstitials, AdmobAd.Instance().InterstitialRequests);
			EngineHost.Frames(20);
			Assert.Equal(interstitials + (adsOff ? 0 : 1), AdmobAd.Instance().InterstitialRequests);
			Assert.Empty(EngineHost.Exceptions);
		}

		HouseAd LoadedHouseAd()
		{
			// Must be set before StartGame, because each WWW picks its client, and so the proxy,
			// in its constructor.
			WWW.Proxy = new WebProxy(server.Start());
			StartGame();
			HouseAd ad = Make<HouseAd>("House ad");
			Make<LevelCompletePanel>("Win", p =>
			{
				foreach (string text in new[] { "amountOfPassengerText", "feeEarnedText", "happinessBonusText", "penaltyOrBonusText", "totalPenaltyOrBonusText", "totalGoldEarnedText" })
					Set(p, text, Make<Text>(text));
				Set(p, "theHouseAd", ad);
			}).SetLevelCompleteScreen(0, 25, 1, 10, 35);
			// Wait gives up after 3000 frames and returns false, so a banner that never arrives
			// fails the assertion instead of hanging.
			Assert.True(Wait(() => ad.GetComponent<RawImage>() != null && ad.GetComponent<RawImage>().texture != null));
			return ad;
		}

		[Fact]
		public void HouseAdLoadsItsBannerAndOpensItsLink()
		{
			HouseAd ad = LoadedHouseAd();
			// Width 1 comes from the server's image, while the rect keeps the 300x250 ad size.
			Assert.Equal(1, ad.GetComponent<RawImage>().texture.width);
			Assert.Equal(new Vector2(300, 250), ad.GetComponent<RectTransform>().sizeDelta);
			Click(ad);
			Assert.True(Wait(() => EngineHost.OpenedUrls.Count > 0));
			Assert.Equal(new[] { server.StoreLink }, EngineHost.OpenedUrls);
			Assert.Contains(HouseAdServer.ClickAddress + "&givelink=1", server.Requests);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Theory]
		[InlineData("https://example.com/game", true)]
		[InlineData("javascript:alert(1)", false)]
		[InlineData("no link", false)]
		public void HouseAdOpensOnlyStoreOrWebLinks(string link, bool opens)
		{
			server.StoreLink = link;
			HouseAd ad = LoadedHouseAd();
			Click(ad);
			// Waits for the click request to reach the server first, so the next wait measures
			// only whether a link gets opened.
			Assert.True(Wait(() => server.Requests.Contains(HouseAdServer.ClickAddress + "&givelink=1")));
			// When nothing should open the wait is cut to 150 frames; Wait then returns false,
			// matching opens.
			Assert.Equal(opens, Wait(() => EngineHost.OpenedUrls.Count > 0, opens ? 3000 : 150));
		}

		// ---- job 22: links ----

		[Fact]
		public void LinkButtonsOpenTheirPages()
		{
			SwitchPopupScript popups = null;
			RateGameButton rate = null;
			FacebookButton facebook = null;
			MoreGamesButton more = null;
			// Kept as a delegate so RestartProcess can rebuild the same menu, which also reassigns
			// rate, facebook and more to the new objects.
			Action menu = () =>
			{
				Popup ratePopup = Popup<Popup>(TypeOfPopup.RATE_GAME);
				popups = Popups(ratePopup);
				rate = Make<RateGameButton>("Rate", null, ((GameObject)Get(ratePopup, "container")).transform);
				facebook = Make<FacebookButton>("Facebook");
				more = Make<MoreGamesButton>("More games");
			};
			StartGame(menu);
			EngineHost.Frame();
			int likes = 0;
			EventSystem.Instance.AddListener<FacebookEvent>(e => likes++);

			Raise(new RequestSwitchPopUpEvent(TypeOfPopup.RATE_GAME, false));
			Click(rate);
			Assert.False(SaveScore.Instance.AskForRating);
			// A default of -1 tells an unset preference apart from the saved 0.
			Assert.Equal(0, PlayerPrefs.GetInt("AskForRating", -1));
			Assert.Empty(Shown(popups));
			Click(facebook);
			Assert.Equal(1, likes);
			Assert.True(SaveScore.Instance.LikedOnFaceBook);
			Assert.False(facebook.gameObject.activeSelf);
			Click(more);
			Assert.Equal(new[] { "market://details?id=com.vg.busdriver3d2015", "https://www.facebook.com/WelbeVel", "market://search?q=pub:WelbeVel" }, EngineHost.OpenedUrls);

			// After the restart, facebook points at the rebuilt button, so its being hidden shows
			// the liked flag was saved.
			RestartProcess(menu);
			EngineHost.Frame();
			Assert.False(facebook.gameObject.activeSelf);	// liked before: stays hidden
			Assert.False(SaveScore.Instance.AskForRating);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
