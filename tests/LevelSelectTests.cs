/*
 * Tests the level select panel, the buttons that pick a level pack or a level, and the index
 * arithmetic behind them. ButtonOf builds any OverrideButton subclass from name-value pairs. The
 * first test builds a LevelSelectPanel with three level slots, using reflection for its non-public
 * nested ButtonImage type, and adds a locked second pack. It then steps, wraps, clamps and clears
 * packs, checking the picture, tint, signs and slot states through the shows action. The theories
 * check when a chosen level switches scene or panel, and the CalculateSelectedId rule on its own.
 */
using System;
using System.Reflection;
using Bus_UI;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Events;
using Xunit;

namespace Tests
{
	public class LevelSelectTests : GameTest
	{
		/// <summary>A scene button of type T with its serialized fields given as name, value pairs.</summary>
		internal static Button ButtonOf<T>(params object[] fields) where T : OverrideButton
		{
			// fields must have an even length, read as name at even indexes and value at the next;
			// an odd count makes fields[i + 1] run past the end.
			return Make<T>(typeof(T).Name, b => { for (int i = 0; i < fields.Length; i += 2) Set(b, (string)fields[i], fields[i + 1]); }).GetComponent<Button>();
		}

		[Fact]
		public void PackButtonsStepWrapClampAndClearThePackShownAndALevelButtonStartsTheGame()
		{
			RawImage picture = null;
			Image tint = null;
			GameObject onLocked = null, onUnlocked = null;
			GameObject[] slots = new GameObject[3], locks = new GameObject[3];
			Button next = null, clampNext = null, clear = null, play = null;
			StartGame(menu: () =>
			{
				// ButtonImage is a non-public nested type, so its array and instances are made by
				// reflection and given a Parent slot and its Lock child.
				Type slotType = typeof(LevelSelectPanel).GetNestedType("ButtonImage", BindingFlags.NonPublic);
				Array buttons = Array.CreateInstance(slotType, 3);
				for (int i = 0; i < 3; i++)
				{
					slots[i] = new GameObject("Level button " + i);
					locks[i] = new GameObject("Lock");
					locks[i].transform.SetParent(slots[i].transform, false);
					buttons.SetValue(Set(Set(Activator.CreateInstance(slotType), "Parent", slots[i]), "Lock", locks[i]), i);
				}
				onLocked = new GameObject("Locked sign");
				onUnlocked = new GameObject("Play sign");
				// The play sign starts hidden and the locked sign shown, so the shows checks prove
				// the panel sets both from the pack's Unlocked flag.
				onUnlocked.SetActive(false);
				Make<LevelSelectPanel>("LevelSelect", p =>
				{
					Set(p, "levelImage", picture = Make<RawImage>("Picture", null, p.transform));
					Set(p, "coloredImages", new[] { tint = Make<Image>("Tint", null, p.transform) });
					Set(p, "showOnLocked", new[] { onLocked });
					Set(p, "showOnUnlocked", new[] { onUnlocked });
					Set(p, "levelButtons", buttons);
				});
				next = ButtonOf<SelectLevelPackButton>("index", 1, "addToCurrentIndex", true);
				// clampNext also has stopAtEnd, so clicking it on the last pack keeps that pack
				// instead of wrapping.
				clampNext = ButtonOf<SelectLevelPackButton>("index", 1, "addToCurrentIndex", true, "stopAtEnd", true);
				clear = ButtonOf<SelectLevelPackButton>("isNull", true);
				play = ButtonOf<SelectLevelButton>("index", 0, "goToSceneAfterSelect", TypeOfScene.GAME);
			});
			GameManager gm = GameManager.Instance;
			// city is the pack the game starts with. harbour is added as a second, locked pack
			// with one level, its own colour and picture.
			LevelPack city = gm.CurrentLevelPack;
			LevelPack harbour = ScriptableObject.CreateInstance<LevelPack>();
			Set(harbour, "colorOfPack", Color.blue);
			Set(harbour, "pictureOfPack", new Texture2D(4, 4));
			Set(harbour, "levelsOfThisPack", new[] { BootScene.LevelPrefab("Dock 1") });
			harbour.Unlocked = false;
			Set(gm, "allLevelPacks", new[] { city, harbour });
			// slot states: o = open, l = locked, - = hidden
			Action<LevelPack, string> shows = (pack, states) =>
			{
				Assert.Same(pack, gm.CurrentLevelPack);
				Assert.Same(pack.PictureOfPack, picture.texture);
				Assert.Equal(pack.ColorOfPack, tint.color);
				Assert.Equal(!pack.Unlocked, onLocked.activeSelf);
				Assert.Equal(pack.Unlocked, onUnlocked.activeSelf);
				// states always has three characters here, one per slot.
				for (int i = 0; i < 3; i++)
				{
					Assert.Equal(states[i] != '-', slots[i].activeSelf);
					// A lock is only checked on shown slots: o means an open slot with its lock
					// off, l a slot with its lock on.
					if (states[i] != '-') Assert.Equal(states[i] == 'l', locks[i].activeSelf);
				}
			};

			EngineHost.Frame();
			// City shows its first level open, its second locked and the third slot hidden;
			// harbour's single level shows locked.
			shows(city, "ol-");
			next.Click();
			shows(harbour, "l--");
			// next wraps from the last pack, harbour, back to city.
			next.Click();
			shows(city, "ol-");
			// The first clampNext reaches harbour and the second stays there; the plain next then
			// wraps back to city.
			clampNext.Click();
			clampNext.Click();
			shows(harbour, "l--");
			next.Click();
			shows(city, "ol-");

			// Choosing level 0 with a GAME target makes it current, pauses the game and queues the
			// first game-level scene.
			play.Click();
			Assert.Same(city.LevelsOfThisPack[0], gm.CurrentLevel);
			Assert.True(gm.Pause);
			Assert.Equal(TypeOfScene.GAME, gm.NextScene);
			Assert.Equal(Constants.GAME_LEVEL_1_SCENE_NUMBER, gm.NextSceneIndex);

			clear.Click();
			Assert.Null(gm.CurrentLevelPack);
			Assert.Null(gm.CurrentLevel);
			// Clearing nulls the pack and level but leaves the last picture on the panel.
			Assert.Same(city.PictureOfPack, picture.texture);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Theory]
		[InlineData(false, TypeOfScene.GAME, TypeOfPanel.NONE, false, false)]
		[InlineData(true, TypeOfScene.GAME, TypeOfPanel.LEVEL_SELECT, true, false)]
		[InlineData(true, TypeOfScene.NONE, TypeOfPanel.LEVEL_SELECT, false, true)]
		public void ChosenLevelGoesOnOnlyWhenUnlockedAndASceneWinsOverAPanel(bool unlocked, TypeOfScene scene, TypeOfPanel panel, bool switches, bool panelAsked)
		{
			// Rows: a locked level is made current but nothing else happens. An unlocked level
			// with a scene target pauses, queues GAME and asks for no panel even though one is
			// given. With no scene it asks for the panel and does not pause.
			StartGame();
			Level level = GameManager.Instance.CurrentLevelPack.LevelsOfThisPack[1];
			level.Unlocked = unlocked;
			TypeOfPanel asked = TypeOfPanel.NONE;
			EventSystem.Instance.AddListener<RequestSwitchPanelEvent>(e => asked = e.TheTypeOfPanelToChangeTo);

			ButtonOf<SelectLevelButton>("index", 1, "goToSceneAfterSelect", scene, "goToPanelAfterSelect", panel).Click();
			Assert.Same(level, GameManager.Instance.CurrentLevel);
			Assert.Equal(switches, GameManager.Instance.Pause);
			Assert.Equal(switches ? TypeOfScene.GAME : TypeOfScene.NONE, GameManager.Instance.NextScene);
			Assert.Equal(panelAsked ? panel : TypeOfPanel.NONE, asked);
		}

		[Theory]
		[InlineData(7, false, 0, 5, false, 0, 2)]
		[InlineData(12, false, 0, 5, false, 0, 2)]
		[InlineData(-1, false, 0, 5, false, 0, 4)]
		[InlineData(1, false, 0, 5, true, 4, 0)]
		[InlineData(-2, false, 0, 5, true, 1, 4)]
		[InlineData(1, true, 0, 5, true, 4, 4)]
		[InlineData(-2, true, 0, 5, true, 1, 0)]
		[InlineData(9, true, 0, 5, false, 0, 4)]
		[InlineData(3, false, 0, 0, false, 0, 3)]
		public void SelectedIdStepsWrapsOrClampsInItsRange(int id, bool stopAtEnd, int min, int max, bool add, int current, int expected)
		{
			// max is exclusive; the worked rows below use 0 to 5. Without add, 7 and 12 wrap to 2
			// and -1 to 4, while stopAtEnd clamps 9 to 4. With add, 1 + 4 = 5 wraps to 0 and -2 +
			// 1 = -1 to 4, but with stopAtEnd they clamp to 4 and 0. With min and max both 0, id 3
			// comes back unchanged.
			Assert.Equal(expected, UtilityFunctions.CalculateSelectedId(id, stopAtEnd, min, max, add, current));
		}
	}
}
