/*
 * Tests the menu scene's garage panel: previewing cars, paints and drivers, buying them with gold,
 * unlocking a car by Facebook, and clearing the previews when the panel is left. Menu builds the
 * panel and its buttons as the menu-scene callback of StartGame. StartWithGarage then hands
 * CustomizationManager two cars and two drivers and starts recording popup requests into popups.
 * Each test switches panels by raising RequestSwitchPanelEvent and clicks the tabs, next and buy.
 * It then checks the holders' children, money, unlock flags, the saved customization string and
 * the popups asked for.
 */
using System.Collections.Generic;
using Bus_UI;
using Tests.Support;
using Traffic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Events;
using Xunit;
using static Tests.MenuTests;
using Kind = CustomizationManager.TypeOfCustomization;

namespace Tests
{
	public class GarageTests : GameTest
	{
		Transform carHolder, driverHolder;
		Button carTab, paintTab, driverTab, next, buy, play, facebook;
		Text unlockText;
		CarCustomization truck, racer;
		DriverCustomization bob;
		GaragePanel garage;
		SwitchPopupScript popupScript;
		AnimationClip idle;
		/// <summary>
		/// Filled only by the listener StartWithGarage adds, in request order. NONE requests are
		/// skipped, so it lists only popups actually asked for.
		/// </summary>
		readonly List<TypeOfPopup> popups = new List<TypeOfPopup>();

		/// <summary>The menu scene's garage panel under a SwitchPanelScript, its tabs, buttons and holders.</summary>
		void Menu()
		{
			// The container starts inactive and is handed to the garage as its container, the
			// object the panel shows and hides.
			var box = new GameObject("Container");
			box.SetActive(false);
			System.Func<string, GameObject> child = n => { var go = new GameObject(n); go.transform.SetParent(box.transform, false); return go; };
			// Makes a child with a SelectTypeOfCustomizationButton set to kind k and returns the
			// Button on that object, so tests can click it.
			System.Func<string, Kind, Button> tab = (n, k) => Set(child(n).AddComponent<SelectTypeOfCustomizationButton>(), "theTypeOfCustomizationToSelect", k).GetComponent<Button>();
			carTab = tab("CarTab", Kind.Car);
			paintTab = tab("PaintTab", Kind.Paint);
			driverTab = tab("DriverTab", Kind.Driver);
			// With index 1 and addToCurrentIndex set, each click in these tests steps from the
			// first car, paint or driver on show to the second.
			next = Set(Set(child("Next").AddComponent<SelectGarageButton>(), "index", 1), "addToCurrentIndex", true).GetComponent<Button>();
			facebook = child("Facebook").AddComponent<FacebookButton>().GetComponent<Button>();
			buy = child("Buy").AddComponent<Button>();
			play = child("Play").AddComponent<Button>();
			unlockText = child("UnlockText").AddComponent<Text>();
			carHolder = new GameObject("CarHolder").transform;
			driverHolder = new GameObject("DriverHolder").transform;
			garage = new GameObject("Garage").AddComponent<GaragePanel>();
			// Wires every serialized field the garage uses by name. The three tab transforms go in
			// as carButton, colorButton and driverButton, and highLight is a plain child.
			foreach (var f in new Dictionary<string, object> { { "myType", TypeOfPanel.GARAGE }, { "container", box }, { "carHolder", carHolder },
				{ "driverHolder", driverHolder }, { "buyButton", buy }, { "playButton", play }, { "unlockButtonParent", unlockText.gameObject },
				{ "unlockButtonText", unlockText }, { "facebookButton", facebook.gameObject }, { "highLight", child("HighLight").transform },
				{ "carButton", carTab.transform }, { "colorButton", paintTab.transform }, { "driverButton", driverTab.transform } })
				Set(garage, f.Key, f.Value);
			// Buy is wired straight to TryToBuy, so a click and the direct TryToBuy call in the
			// buying theory run the same method.
			buy.onClick.AddListener(garage.TryToBuy);
			Set(new GameObject("Panels").AddComponent<SwitchPanelScript>(), "allPanels", new Panel[] { garage });
			// RATE_GAME is the only popup in this scene. popupScript is kept so the rating theory
			// can read which popups are visible.
			popupScript = Popups(Popup<Popup>(TypeOfPopup.RATE_GAME));
		}

		/// <summary>
		/// Set returns the object it was given, so the paint's cost and colour can be set in one
		/// chained expression.
		/// </summary>
		static CarCustomization.CarPaintCustomization Paint(int cost, Color color, bool unlocked)
		{
			return Set(Set(new CarCustomization.CarPaintCustomization { Unlocked = unlocked }, "paintCost", cost), "paintColor", color);
		}

		/// <summary>Starts the game and gives the garage two cars (the first with two paints) and two drivers.</summary>
		void StartWithGarage(int logins = 1)
		{
			StartGame(Menu);
			var prefab = new GameObject("Car");
			prefab.AddComponent<Rigidbody>();
			var controller = prefab.AddComponent<RCCCarControllerV2>();
			var body = prefab.AddComponent<MeshRenderer>();
			// The body has one material in slot 0, which bodyMaterialNumber 0 points at. BodyColor
			// reads that material's colour on the previewed copy.
			body.sharedMaterials = new[] { new Material(Shader.Find("Car")) };
			Set(Set(prefab.AddComponent<CustomizeBehaviour>(), "body", body), "bodyMaterialNumber", 0);
			EngineHost.MakePrefab(prefab);
			// The truck is unlocked and has a free, unlocked red paint and a locked blue paint
			// costing 50.
			truck = Set(Set(ScriptableObject.CreateInstance<CarCustomization>(), "carPrefab", controller), "carPaints", new[] { Paint(0, Color.red, true), Paint(50, Color.blue, false) });
			truck.Unlocked = true;
			// The racer stays locked, costs 300 and can be unlocked by the Facebook button; it
			// shares the truck's prefab.
			racer = Set(Set(ScriptableObject.CreateInstance<CarCustomization>(), "carPrefab", controller), "carCost", 300);
			racer.UnlockableByLikingFacebook = true;
			var driverPrefab = new GameObject("Driver");
			driverPrefab.AddComponent<Animation>();
			// The clip is 1 s long. The first test waits 90 frames, 1.5 s at the 60 frames a
			// second LevelTests uses, and still expects it playing.
			idle = new AnimationClip { name = "idle", length = 1f };
			var person = Set(driverPrefab.AddComponent<AnimatedPerson>(), "idleAnimations", new[] { idle });
			EngineHost.MakePrefab(driverPrefab);
			var ann = Set(ScriptableObject.CreateInstance<DriverCustomization>(), "driver", person);
			ann.Unlocked = true;
			// Ann is the unlocked starting driver; Bob is locked and costs 120.
			bob = Set(Set(ScriptableObject.CreateInstance<DriverCustomization>(), "driver", person), "driverCost", 120);
			Set(Set(CustomizationManager.Instance, "carData", new[] { truck, racer }), "carDataLength", -1);
			Set(Set(CustomizationManager.Instance, "drivers", new[] { ann, bob }), "driverLength", -1);
			// The login count drives the rating popup: the rating theory shows RATE_GAME is asked
			// for only with more than one login while AskForRating is true.
			SaveScore.Instance.AmountOfLogins = logins;
			EngineHost.Frame();
			// Added after the first frame, so nothing requested during start-up lands in popups.
			EventSystem.Instance.AddListener<RequestSwitchPopUpEvent>(e => { if (e.TheTypeOfPopupToChangeTo != TypeOfPopup.NONE) popups.Add(e.TheTypeOfPopupToChangeTo); });
		}

		static void SwitchPanel(TypeOfPanel panel) { EventSystem.Instance.Raise(new RequestSwitchPanelEvent(panel, false)); }

		/// <summary>
		/// Reads the colour of the car previewed as the first child of carHolder.
		/// </summary>
		Color BodyColor() { return carHolder.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial.color; }

		[Fact]
		public void GaragePreviewsBuysPaintUnlocksByFacebookAndClearsOnLeaving()
		{
			// Two logins make entering the garage ask for RATE_GAME first, which is why the later
			// gold popup sits at popups[1].
			StartWithGarage(2);
			SwitchPanel(TypeOfPanel.GARAGE);
			Assert.Equal(new[] { TypeOfPopup.RATE_GAME }, popups);
			var car = carHolder.GetChild(0).GetComponent<RCCCarControllerV2>();
			// The previewed car is kinematic and its controller is disabled, so it stands still in
			// the garage.
			Assert.True(car.GetComponent<Rigidbody>().isKinematic);
			Assert.False(car.enabled);
			var driver = driverHolder.GetChild(0).GetComponent<Animation>();
			EngineHost.Frames(90);
			Assert.True(driver.isPlaying && driver.clip == idle);
			Assert.True(play.gameObject.activeSelf && !buy.gameObject.activeSelf);

			// The paint tab plus next previews the locked blue paint on the body before it is
			// bought, with its price on the unlock text.
			paintTab.Click();
			next.Click();
			Assert.Equal(Color.blue, BodyColor());
			Assert.Equal("Unlock for: 50", unlockText.text);
			// 49 is one short of the paint's 50, so buying is refused with NOT_ENOUGH_GOLD and the
			// paint stays locked.
			SaveScore.Instance.Money = 49;
			buy.Click();
			Assert.Equal(TypeOfPopup.NOT_ENOUGH_GOLD, popups[1]);
			Assert.False(truck.CarPaints[1].Unlocked);
			// With exactly 50 the purchase leaves 0. The paint unlocks, play comes back, and the
			// buy sound is the last clip on the effects source.
			SaveScore.Instance.Money = 50;
			buy.Click();
			Assert.Equal(0, SaveScore.Instance.Money);
			Assert.True(truck.CarPaints[1].Unlocked && play.gameObject.activeSelf && !buy.gameObject.activeSelf);
			Assert.Contains("|1>1>1|", PlayerPrefs.GetString("CustomizationSaveData"));
			Assert.Same(Get(AudioManager.Instance, "buySound"), ((AudioSource)Get(AudioManager.Instance, "effectsSource")).PlayedClips[^1]);

			carTab.Click();
			// Stepping to the racer replaces the preview, so the holder still has exactly one
			// child.
			next.Click();
			Assert.Same(racer, CustomizationManager.Instance.CurrentCar);
			Assert.Equal(1, carHolder.childCount);
			Assert.True(facebook.gameObject.activeSelf);
			facebook.Click();
			Assert.True(racer.Unlocked && play.gameObject.activeSelf);
			// The saved string equals a freshly built one, so the Facebook unlock is written to
			// PlayerPrefs at once.
			Assert.Equal(CustomizationManager.Instance.GetCustomizationsSaveString(), PlayerPrefs.GetString("CustomizationSaveData"));

			SwitchPanel(TypeOfPanel.MAIN_MENU);
			// Leaving the garage destroys both previews.
			Assert.Equal(0, carHolder.childCount + driverHolder.childCount);
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>
		/// Money is set to twice the price, so a purchase leaves exactly the price: for the car,
		/// 600 - 300 = 300. A second TryToBuy on the now unlocked item takes nothing. Only the item
		/// on show unlocks.
		/// </summary>
		[Theory]
		[InlineData(Kind.Car, 300)]
		[InlineData(Kind.Driver, 120)]
		public void TryToBuyUnlocksTheItemOnShowWhenGoldCoversIt(Kind kind, int cost)
		{
			StartWithGarage();
			SwitchPanel(TypeOfPanel.GARAGE);
			(kind == Kind.Car ? carTab : driverTab).Click();
			next.Click();
			SaveScore.Instance.Money = 2 * cost;
			buy.Click();
			Assert.Equal(cost, SaveScore.Instance.Money);
			Assert.True(kind == Kind.Car ? racer.Unlocked && !bob.Unlocked : bob.Unlocked && !racer.Unlocked);
			garage.TryToBuy();
			Assert.Equal(cost, SaveScore.Instance.Money);
		}

		[Fact]
		public void LockedCarOrPaintOnShowIsDroppedWhenTheTabChangesOrTheGarageIsLeft()
		{
			// Previews of locked items are not kept. Changing from the paint tab puts the red
			// paint back, and changing to the driver tab puts the truck back as car 0. Leaving the
			// garage with the racer on show does the same and empties both holders.
			StartWithGarage();
			SwitchPanel(TypeOfPanel.GARAGE);
			paintTab.Click();
			next.Click();
			carTab.Click();
			Assert.Equal(Color.red, BodyColor());
			next.Click();
			driverTab.Click();
			Assert.Same(truck, CustomizationManager.Instance.CurrentCar);
			Assert.Equal(0, CustomizationManager.Instance.SelectedCar);
			Assert.Equal(1, carHolder.childCount);

			carTab.Click();
			next.Click();
			SwitchPanel(TypeOfPanel.MAIN_MENU);
			Assert.Same(truck, CustomizationManager.Instance.CurrentCar);
			Assert.Equal(0, CustomizationManager.Instance.SelectedCar);
			Assert.Equal(0, carHolder.childCount + driverHolder.childCount);
		}

		[Theory]
		[InlineData(1, true, false)]
		[InlineData(2, true, true)]
		[InlineData(2, false, false)]
		public void RatingPopupOnceAfterMoreThanOneLogin(int logins, bool askForRating, bool asked)
		{
			// Rows: one login never asks; two logins ask only while AskForRating is true. Leaving
			// and re-entering never asks a second time, so the count stays at 1 or 0.
			StartWithGarage(logins);
			SaveScore.Instance.AskForRating = askForRating;
			SwitchPanel(TypeOfPanel.GARAGE);
			Assert.Equal(asked ? new[] { TypeOfPopup.RATE_GAME } : new TypeOfPopup[0], Shown(popupScript));
			SwitchPanel(TypeOfPanel.MAIN_MENU);
			SwitchPanel(TypeOfPanel.GARAGE);
			Assert.Equal(asked ? 1 : 0, popups.FindAll(p => p == TypeOfPopup.RATE_GAME).Count);
		}
	}
}
