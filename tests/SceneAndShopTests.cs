/*
 * Runs scene changes and the shop through a started game. A builder fills the loading scene with a
 * LoadingScreen and keeps its text, prompt and tap button in fields that each test instance reads
 * back. A scene request pauses the game, and the loading screen shows its text and waits for taps.
 * It then either loads the new scene asynchronously or, for the scene already shown, restarts in
 * place, requesting no ad when ads are off. Shop buttons ask the billing for a pack; the tests
 * answer with a failure or a completion and check money and the ads flag.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Bus_UI;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Events;
using Xunit;
using Pack = UnibillManager.PurchasableItemEnum;

namespace Tests
{
	public class SceneAndShopTests : GameTest
	{
		LoadingScreen screen;
		GameObject container;
		Text loading, prompt;
		Button tap;

		/// <summary>The loading scene: a LoadingScreen whose tap button continues.</summary>
		Action LoadingScene(float timeBeforeAd, float textEvery)
		{
			return () =>
			{
				container = new GameObject("Container");
				loading = Make<Text>("Loading", null, container.transform);
				prompt = Make<Text>("Tap anywhere", null, container.transform);
				tap = Make<Button>("Tap", null, container.transform);
				screen = Make<LoadingScreen>("LoadingScreen", s =>
				{
					Set(s, "loadingText", loading);
					Set(s, "tabAnywhereText", prompt);
					Set(s, "container", container);
					Set(s, "theLoadingScreenButton", tap);
					Set(s, "timeBeforeAd", timeBeforeAd);
					Set(s, "timeTillLoadingTextUpdates", textEvery);
				});
				// Tapping is the only way the screen continues, so every step past loading goes
				// through this listener.
				tap.onClick.AddListener(screen.GoToScene);
			};
		}

		[Fact]
		public void ChangeSceneButtonGoesToTheGameThroughTheLoadingScreen()
		{
			StartGame(loading: LoadingScene(0f, 0.01f));
			GameManager gm = GameManager.Instance;
			gm.AllLevelPacks[0].LevelsOfThisPack[0].Completed = true;
			TypeOfScene wasScene = gm.CurrentScene;
			int wasIndex = gm.CurrentSceneIndex, ads = AdsHandler.Instance.LoadAdRequests;

			LevelSelectTests.ButtonOf<ChangeSceneButton>("theSceneToGoTo", TypeOfScene.GAME).Click();
			Assert.True(gm.Pause);
			EngineHost.Frames(2);
			Assert.Equal("Loading.", loading.text);
			Assert.True(loading.enabled);
			Assert.False(prompt.enabled);
			tap.Click();
			EngineHost.Frames(3);
			// Progress has stopped at 0.9 while the menu scene is still loaded, so the game scene
			// waits for the next tap to take over.
			Assert.Equal(0.9f, screen.TheLevelLoading.progress);
			Assert.Equal(Constants.MENU_SCREEN_SCENE_NUMBER, Application.loadedLevel);
			Assert.True(prompt.enabled && tap.enabled && !loading.enabled);

			tap.Click();
			EngineHost.Frame();
			Assert.Equal(Constants.GAME_LEVEL_1_SCENE_NUMBER, Application.loadedLevel);
			Assert.False(gm.Pause);
			Assert.Equal(TypeOfScene.GAME, gm.CurrentScene);
			Assert.Equal(Constants.GAME_LEVEL_1_SCENE_NUMBER, gm.CurrentSceneIndex);
			Assert.Equal(wasScene, gm.PreviousScene);
			Assert.Equal(wasIndex, gm.PreviousSceneIndex);
			// A change to a different scene asks for exactly one ad load.
			Assert.Equal(ads + 1, AdsHandler.Instance.LoadAdRequests);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void SameSceneAgainRestartsInPlaceAfterTheWaitAndAsksNoAdWhenAdsAreOff()
		{
			StartGame(loading: LoadingScene(0.25f, 0.5f));
			// A first trip into the game makes GAME current, so the next request targets the scene
			// already shown.
			EventSystem.Instance.Raise(new RequestSwitchSceneEvent(TypeOfScene.GAME));
			EngineHost.Frames(2);
			Assert.True(EngineHost.RunUntil(() => tap.enabled, 60));
			tap.Click();
			EngineHost.Frame();
			SaveScore.Instance.DisableAds = true;
			int restarts = 0, ads = AdsHandler.Instance.LoadAdRequests;
			EventSystem.Instance.AddListener<RestartEvent>(e => restarts++);

			EventSystem.Instance.Raise(new RequestSwitchSceneEvent(TypeOfScene.GAME));
			EngineHost.Frames(2);
			// Requesting the scene already shown raises a single RestartEvent, starts no
			// asynchronous load and keeps the game paused.
			Assert.Equal(1, restarts);
			Assert.Null(screen.TheLevelLoading);
			Assert.True(GameManager.Instance.Pause);
			// The tap button stays off for the twelve frames checked and comes on within four
			// more, once the wait before continuing has passed.
			EngineHost.Frames(12);
			Assert.False(tap.enabled);
			EngineHost.Frames(4);
			Assert.True(tap.enabled && prompt.enabled);

			tap.Click();
			// Continuing destroys the loading container, which Unity's object comparison reports
			// as false.
			Assert.False(container);
			Assert.False(GameManager.Instance.Pause);
			Assert.Equal(ads, AdsHandler.Instance.LoadAdRequests);
			Assert.Equal(TypeOfScene.GAME, GameManager.Instance.PreviousScene);
			EngineHost.Frame();
			Assert.Equal(Constants.GAME_LEVEL_1_SCENE_NUMBER, Application.loadedLevel);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void BuyItemButtonAsksTheBillingWhichAnswersUnpaid()
		{
			StartGame();
			int money = SaveScore.Instance.Money;
			var asked = new List<string>();
			// Each unanswered purchase reports its item here, so the list shows which billing item
			// every button asked for.
			Unibiller.onPurchaseFailed += item => asked.Add(item.name);

			LevelSelectTests.ButtonOf<BuyItemButton>("purchaseID", Pack.Gold4500).Click();
			LevelSelectTests.ButtonOf<BuyItemButton>("purchaseID", Pack.NO_ADS).Click();
			Assert.Equal(new[] { "pack_2", "pack_7" }, asked);
			Assert.Equal(("Shop", "Level Pack NO_ADS", "Click Level Pack", 1), Analytics.gua.Hits[Analytics.gua.Hits.Count - 1]);
			Assert.Equal(money, SaveScore.Instance.Money);
			Assert.False(SaveScore.Instance.DisableAds);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Theory]
		[InlineData(Pack.Gold1500, 1500, false)]
		[InlineData(Pack.Gold4500, 4500, false)]
		[InlineData(Pack.Gold17500, 17500, false)]
		[InlineData(Pack.Gold50000, 50000, false)]
		[InlineData(Pack.Gold200000, 200000, false)]
		[InlineData(Pack.Gold750000, 750000, false)]
		[InlineData(Pack.NO_ADS, 0, true)]
		public void PaidPackIsCreditedAndSaved(Pack pack, int gold, bool adsOff)
		{
			StartGame();
			int money = SaveScore.Instance.Money;
			PurchasableItem asked = null;
			// The failure callback hands back the item the button asked for, which is then paid
			// for below.
			Unibiller.onPurchaseFailed += item => asked = item;
			LevelSelectTests.ButtonOf<BuyItemButton>("purchaseID", pack).Click();

			// The test alone pays: it raises the billing stand-in's completion event.
			var paid = (Action<PurchaseEvent>)typeof(Unibiller).GetField("onPurchaseCompleteEvent", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			paid(new PurchaseEvent(asked));
			Assert.Equal(money + gold, SaveScore.Instance.Money);
			// Only the no-ads pack turns ads off; gold packs leave the flag alone.
			Assert.Equal(adsOff, SaveScore.Instance.DisableAds);

			// Money and the ads flag survive a restart, so the purchase handler stored them.
			RestartProcess();
			Assert.Equal(money + gold, SaveScore.Instance.Money);
			Assert.Equal(adsOff, SaveScore.Instance.DisableAds);
		}
	}
}
