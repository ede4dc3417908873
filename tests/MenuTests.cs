/*
 * Tests the menu's panels, popups, tutorial and settings, and provides scene helpers the other
 * test classes share through internal static members. Panels and Popup build objects named after
 * their type, each with a container child to show and hide, and Shown reads back which ones are
 * visible. Press holds a key for one frame and releases it for one more. The tests drive panels
 * with buttons, back keys and events; popups with toggles and panel switches; the tutorial pages;
 * and the settings buttons with their saved values and sounds.
 */
using System;
using System.Linq;
using Bus_UI;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Events;
using Xunit;

namespace Tests
{
	public class MenuTests : GameTest
	{
		// ---- scene objects these tests (and AdsAndLinksTests) share ----

		internal static void Click(Component c) { c.GetComponent<UnityEngine.UI.Button>().Click(); }

		/// <summary>
		/// Press and release are each given a frame, so the key reads as pressed and released once.
		/// </summary>
		internal static void Press(KeyCode key) { Input.SetKey(key, true); EngineHost.Frame(); Input.SetKey(key, false); EngineHost.Frame(); }

		internal static void Raise(BaseEvent e) { EventSystem.Instance.Raise(e); }

		/// <summary>
		/// Marks the first level of the first pack completed; until then MAIN_MENU is shown as
		/// MAIN_MENU_TUTORIAL.
		/// </summary>
		internal static void FinishTutorial() { GameManager.Instance.AllLevelPacks[0].LevelsOfThisPack[0].Completed = true; }

		/// <summary>A child that a panel or popup shows and hides.</summary>
		static GameObject Container(Component owner)
		{
			var c = new GameObject(owner.name + " container");
			c.transform.SetParent(owner.transform, false);
			return c;
		}

		internal static T Panels<T>(TypeOfPanel start, params TypeOfPanel[] types) where T : SwitchPanelScript
		{
			// Each type gets a Panel named after it, with its myType and a container child.
			Panel[] panels = types.Select(t => Make<Panel>(t.ToString(), p => { Set(p, "myType", t); Set(p, "container", Container(p)); })).ToArray();
			return Make<T>("Panels", s => { Set(s, "allPanels", panels); Set(s, "startingPanel", start); });
		}

		internal static T Popup<T>(TypeOfPopup type, Action<T, GameObject> setup = null) where T : Popup
		{
			// setup runs after myType and container are set and is given the container, so callers
			// can parent content to it.
			return Make<T>(type.ToString(), p => { GameObject c = Container(p); Set(p, "myType", type); Set(p, "container", c); if (setup != null) setup(p, c); });
		}

		internal static SwitchPopupScript Popups(params Popup[] popups) { return Make<SwitchPopupScript>("Popups", s => Set(s, "allPopups", popups)); }

		/// <summary>
		/// Returns the visible types in the order of allPanels.
		/// </summary>
		internal static TypeOfPanel[] Shown(SwitchPanelScript s) { return ((Panel[])Get(s, "allPanels")).Where(p => p.IsVisable()).Select(p => p.MyType).ToArray(); }

		internal static TypeOfPopup[] Shown(SwitchPopupScript s) { return ((Popup[])Get(s, "allPopups")).Where(p => p.IsVisable()).Select(p => p.MyType).ToArray(); }

		internal static ChangePanelButton PanelButton(TypeOfPanel to, bool toggle)
		{
			return Make<ChangePanelButton>("To " + to, b => { Set(b, "thePanelToGoTo", to); Set(b, "toggle", toggle); });
		}

		static SettingsButton Setting(TypeOfSettings type)
		{
			// Every button toggles, and its three layouts are labelled on, off and extra, so Label
			// tells which layout the button uses.
			return Make<SettingsButton>(type.ToString(), b =>
			{
				Set(b, "theTypeOfSettings", type);
				Set(b, "setSettingsToThisActivity", SetToActivity.Toggle);
				Set(b, "buttonImage", new GameObject("Image").AddComponent<Image>());
				Set(b, "buttonText", new GameObject("Text").AddComponent<Text>());
				foreach (string layout in new[] { "on", "off", "extra" })
					Set(b, layout + "LayOut", new SettingsButton.SettingsButtonLayOut { buttonText = layout });
			});
		}

		static string Label(SettingsButton b) { return ((Text)Get(b, "buttonText")).text; }

		// ---- job 3: menu panels ----

		[Fact]
		public void PanelButtonShowsOnePanelTogglesBackAndBackKeysReturn()
		{
			// The panel script starts on MAIN_MENU but shows the tutorial version while the
			// tutorial is unfinished.
			SwitchPanelScript menu = null;
			ChangePanelButton shop = null;
			StartGame(menu: () =>
			{
				menu = Panels<SwitchPanelScriptMenu>(TypeOfPanel.MAIN_MENU, TypeOfPanel.MAIN_MENU, TypeOfPanel.MAIN_MENU_TUTORIAL, TypeOfPanel.SHOP, TypeOfPanel.GO_BACK_SCREEN);
				shop = PanelButton(TypeOfPanel.SHOP, true);
			});
			EngineHost.Frame();
			Assert.Equal(new[] { TypeOfPanel.MAIN_MENU_TUTORIAL }, Shown(menu));	// tutorial level not completed yet
			Click(shop);
			Assert.Equal(new[] { TypeOfPanel.SHOP }, Shown(menu));
			Click(shop);
			Assert.Equal(new[] { TypeOfPanel.MAIN_MENU_TUTORIAL }, Shown(menu));
			Click(shop);
			// Escape from the shop returns to the tutorial main menu.
			Press(KeyCode.Escape);
			Assert.Equal(new[] { TypeOfPanel.MAIN_MENU_TUTORIAL }, Shown(menu));

			// With the tutorial done, a back event from the shop returns to MAIN_MENU, and Escape
			// there opens GO_BACK_SCREEN.
			FinishTutorial();
			Click(shop);
			Raise(new BackButtonEvent());
			Assert.Equal(new[] { TypeOfPanel.MAIN_MENU }, Shown(menu));
			Press(KeyCode.Escape);
			Assert.Equal(new[] { TypeOfPanel.GO_BACK_SCREEN }, Shown(menu));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Theory]
		[InlineData(TypeOfPanel.GAME_SCREEN_PAUSE, new TypeOfPanel[0])]	// back to the bare game screen
		[InlineData(TypeOfPanel.GARAGE, new[] { TypeOfPanel.MAIN_MENU })]
		[InlineData(TypeOfPanel.GO_BACK_SCREEN, new[] { TypeOfPanel.GO_BACK_SCREEN })]	// back key ignored
		public void BackKeyRoutes(TypeOfPanel from, TypeOfPanel[] shown)
		{
			StartGame();
			FinishTutorial();
			var menu = Panels<SwitchPanelScriptMenu>(from, TypeOfPanel.MAIN_MENU, TypeOfPanel.GARAGE, TypeOfPanel.GAME_SCREEN_PAUSE, TypeOfPanel.GO_BACK_SCREEN);
			EngineHost.Frame();
			Press(KeyCode.Escape);
			Assert.Equal(shown, Shown(menu));
		}

		[Fact]
		public void ForcedStartingPanelShopHitAndLevelSelectWithoutPack()
		{
			StartGame();
			Analytics.gua.Hits.Clear();
			// A forced starting panel wins over startingPanel and is reset to NONE once used.
			GameManager.Instance.ForcedStartingPanel = TypeOfPanel.SHOP;
			var menu = Panels<SwitchPanelScriptMenu>(TypeOfPanel.MAIN_MENU, TypeOfPanel.MAIN_MENU, TypeOfPanel.MAIN_MENU_TUTORIAL, TypeOfPanel.SHOP, TypeOfPanel.LEVEL_SELECT);
			EngineHost.Frame();
			Assert.Equal(new[] { TypeOfPanel.SHOP }, Shown(menu));
			Assert.Equal(TypeOfPanel.NONE, GameManager.Instance.ForcedStartingPanel);
			Assert.Equal(("Shop", "Enter Shop Panel", "Enters Shop During This Login", 1), Assert.Single(Analytics.gua.Hits));
			// Entering the shop logs one analytics hit; re-requesting the panel already shown logs
			// no second one.
			Raise(new RequestSwitchPanelEvent(TypeOfPanel.SHOP, false));	// changes nothing: no second hit
			Assert.Single(Analytics.gua.Hits);

			// This event clears the current pack. Opening level select with no pack then picks the
			// first pack.
			Raise(new SelectLevelPackEvent(true, 0, false, false));
			Assert.Null(GameManager.Instance.CurrentLevelPack);
			Raise(new RequestSwitchPanelEvent(TypeOfPanel.LEVEL_SELECT, false));
			Assert.Same(GameManager.Instance.AllLevelPacks[0], GameManager.Instance.CurrentLevelPack);
		}

		// ---- job 4: popups ----

		[Fact]
		public void PopupButtonShowsOnePopupPausesAndTogglesBack()
		{
			// Showing a popup pauses the game; toggling it off or switching panels hides it and
			// unpauses.
			SwitchPopupScript popups = null;
			ChangePopupButton rate = null;
			ChangePanelButton shop = null;
			StartGame(menu: () =>
			{
				popups = Popups(Popup<Popup>(TypeOfPopup.NOT_ENOUGH_GOLD), Popup<Popup>(TypeOfPopup.RATE_GAME));
				rate = Make<ChangePopupButton>("Rate", b => { Set(b, "thePopupToShow", TypeOfPopup.RATE_GAME); Set(b, "toggle", true); });
				Panels<SwitchPanelScript>(TypeOfPanel.MAIN_MENU, TypeOfPanel.MAIN_MENU, TypeOfPanel.SHOP);
				shop = PanelButton(TypeOfPanel.SHOP, false);
			});
			EngineHost.Frame();
			Assert.Empty(Shown(popups));
			Click(rate);
			Assert.Equal(new[] { TypeOfPopup.RATE_GAME }, Shown(popups));
			Assert.Equal(TypeOfPopup.RATE_GAME, SwitchPopupScript.CurrentPopup);
			Assert.True(GameManager.Instance.Pause);
			Click(rate);
			Assert.Empty(Shown(popups));
			Assert.False(GameManager.Instance.Pause);

			Click(rate);
			Click(shop);	// a panel switch closes the popup
			Assert.Empty(Shown(popups));
			Assert.False(GameManager.Instance.Pause);
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>A game screen with the three-page tutorial popup; its next-page button sits on the popup.</summary>
		static TutorialPopup TutorialScreen(out GameObject[] pages, out SwitchTutorialButton next)
		{
			// Only page 0 starts active; the next button is parented to the popup's container.
			GameObject[] p = null;
			var tutorial = Popup<TutorialPopup>(TypeOfPopup.TUTORIAL, (t, c) =>
			{
				p = Enumerable.Range(0, 3).Select(i => new GameObject("Page " + i)).ToArray();
				foreach (GameObject page in p) { page.transform.SetParent(c.transform, false); page.SetActive(page == p[0]); }
				Set(t, "tutorialPopups", p);
			});
			pages = p;
			next = Make<SwitchTutorialButton>("Next", b => { Set(b, "index", 1); Set(b, "addToCurrentIndex", true); Set(b, "stopAtEnd", true); }, ((GameObject)Get(tutorial, "container")).transform);
			Popups(tutorial);
			Panels<SwitchPanelScriptGame>(TypeOfPanel.GAME_SCREEN_CONTROLS, TypeOfPanel.GAME_SCREEN_CONTROLS, TypeOfPanel.GAME_SCREEN_PAUSE);
			EngineHost.Frame();
			return tutorial;
		}

		[Fact]
		public void GameScreenOpensTutorialForNewPlayerAndItsPagesStepThenClose()
		{
			StartGame();
			GameObject[] pages;
			SwitchTutorialButton next;
			TutorialPopup tutorial = TutorialScreen(out pages, out next);
			// A new player gets the tutorial on entering the game screen, and it pauses the game
			// until closed.
			Assert.True(tutorial.IsVisable());
			Assert.True(GameManager.Instance.Pause);
			Click(next);
			Assert.Equal(new[] { false, true, false }, pages.Select(p => p.activeSelf));
			Click(next);
			Assert.Equal(new[] { false, false, true }, pages.Select(p => p.activeSelf));
			Click(next);	// held at the last page: the tutorial closes
			Assert.False(tutorial.IsVisable());
			Assert.False(GameManager.Instance.Pause);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void GameScreenSkipsTutorialOnceFinished()
		{
			StartGame();
			FinishTutorial();
			GameObject[] pages;
			SwitchTutorialButton next;
			Assert.False(TutorialScreen(out pages, out next).IsVisable());
			Assert.False(GameManager.Instance.Pause);
		}

		// ---- job 5: settings ----

		[Fact]
		public void SettingsButtonsSwitchSaveAndSoundFollows()
		{
			// The three settings buttons are rebuilt with the same delegate after the restart, so
			// labels read after it come from saved values.
			SettingsButton music = null, effects = null, quality = null;
			Action menu = () => { music = Setting(TypeOfSettings.MUSIC); effects = Setting(TypeOfSettings.SOUND_EFFECTS); quality = Setting(TypeOfSettings.HIGH_QUALITY); };
			StartGame(menu);
			EngineHost.Frame();
			var musicSource = (AudioSource)Get(AudioManager.Instance, "musicSource");
			var effectsSource = (AudioSource)Get(AudioManager.Instance, "effectsSource");
			Assert.Equal("on", Label(music));
			Click(music);
			Assert.False(SaveScore.Instance.MusicOn);
			Assert.False(musicSource.isPlaying);
			Assert.Equal("off", Label(music));
			Click(effects);	// its own click still sounds
			Assert.False(SaveScore.Instance.SoundsEffectsOn);
			Click(quality);
			Assert.False(SaveScore.Instance.QualityHigh);
			// Two effect clips: the music click and the effects click itself. The quality click is
			// silent, effects being off by then.
			Assert.Equal(2, effectsSource.PlayedClips.Count);
			// Turning each setting off saves 0 under its PlayerPrefs key.
			Assert.Equal(new[] { 0, 0, 0 }, new[] { "MusicVolume", "SoundVolume", "QualityIndex" }.Select(k => PlayerPrefs.GetInt(k, -1)));

			RestartProcess(menu);
			EngineHost.Frame();
			musicSource = (AudioSource)Get(AudioManager.Instance, "musicSource");
			Assert.False(musicSource.isPlaying);
			// After the restart all three labels start off and music stays silent.
			Assert.Equal(new[] { "off", "off", "off" }, new[] { music, effects, quality }.Select(Label));
			Click(music);
			Assert.True(SaveScore.Instance.MusicOn);
			Assert.True(musicSource.isPlaying);
			// Turning music back on plays music, but the click makes no effect sound because
			// effects are still off.
			Assert.Empty(((AudioSource)Get(AudioManager.Instance, "effectsSource")).PlayedClips);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Theory]
		[InlineData(TypeOfSettings.MUSIC, AudioManager.TypeOfSound.Music, false)]
		[InlineData(TypeOfSettings.MUSIC, AudioManager.TypeOfSound.SoundEffect, true)]
		[InlineData(TypeOfSettings.SOUND_EFFECTS, AudioManager.TypeOfSound.SoundEffect, false)]
		public void PlaySoundOnlyWhileItsKindIsOn(TypeOfSettings off, AudioManager.TypeOfSound kind, bool plays)
		{
			// Rows: music off stops music but not effects; effects off stops effects.
			StartGame();
			Raise(new SettingsEvent(SetToActivity.Inactive, off));
			var source = new GameObject("Horn").AddComponent<AudioSource>();
			source.clip = AudioClip.Create("horn", 100, 1, 100, false);
			AudioManager.Instance.PlaySound(source, kind, 1.1f, 0.5f);
			Assert.Equal(plays, source.isPlaying);
		}

		[Theory]
		[InlineData(1, "off")]
		[InlineData(2, "extra")]
		[InlineData(3, "on")]	// wraps to 0
		public void ControlSchemeButtonCyclesAndSaves(int clicks, string label)
		{
			StartGame();
			SettingsButton scheme = Setting(TypeOfSettings.CONTROLSCHEME);
			EngineHost.Frame();
			for (int i = 0; i < clicks; i++)
				Click(scheme);
			// The scheme cycles 0, 1, 2, so three clicks wrap back to 0 and its on label.
			Assert.Equal(clicks % 3, SaveScore.Instance.ControlSettings);	// what ControllsUIHandler reads
			Assert.Equal(clicks % 3, PlayerPrefs.GetInt("ControlSettings", -1));
			Assert.Equal(label, Label(scheme));
			SettingsButton again = Setting(TypeOfSettings.CONTROLSCHEME);
			EngineHost.Frame();
			Assert.Equal(label, Label(again));	// a button starts from the saved scheme
		}
	}
}
