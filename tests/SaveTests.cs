/*
 * Checks that progress comes back unchanged after a process restart, and that each save-string
 * parser keeps the well-formed parts of a damaged string. The constructor's boot hook widens the
 * garage with a second car and driver, so selections beyond the first can be saved. The round-trip
 * test changes settings, level state, garage choices and mission progress through public calls and
 * events. It then saves, captures the three strings, restarts and compares. The parser theories
 * start from a known state and read each malformed input back through the matching getter.
 */
using Bus_UI;
using Tests.Support;
using UnityEngine;
using WelbeVel.Events;
using Xunit;

namespace Tests
{
	public class SaveTests : GameTest
	{
		static CarCustomization.CarPaintCustomization Paint(bool unlocked) { return new CarCustomization.CarPaintCustomization { Unlocked = unlocked }; }

		/// <summary>
		/// Writes the paint index through the property by reflection; the tests use it to put a car
		/// on its second paint.
		/// </summary>
		static void SetPaintIndex(CarCustomization car, int i) { typeof(CarCustomization).GetProperty("CurrentCarPaintIndex").SetValue(car, i); }

		/// <summary>The garage data gets a second, locked car with two paints and a second, locked driver.</summary>
		public SaveTests()
		{
			BootExtra = () =>
			{
				// Found by object name once the boot scene is built. The first car and driver are
				// kept and one new entry is appended to each.
				var cm = GameObject.Find("CustomizationManager").GetComponent<CustomizationManager>();
				var van = ScriptableObject.CreateInstance<CarCustomization>();
				Set(van, "carPaints", new[] { Paint(true), Paint(false) });
				Set(cm, "carData", new[] { cm.CarData[0], van });
				Set(cm, "drivers", new[] { cm.Drivers[0], ScriptableObject.CreateInstance<DriverCustomization>() });
			};
		}

		[Fact]
		public void ProgressIsSavedAndRestoredAtTheNextStart()
		{
			StartGame();
			var save = SaveScore.Instance;
			var gm = GameManager.Instance;
			var cm = CustomizationManager.Instance;
			var mm = MissionManager.Instance;
			// A daily mission met at the end of a level is played; the next day's one is in progress after a level.
			int played = mm.CurrentDailyMission.MissionIndex;
			mm.CheckMissionsDuringGameTime(true, false, 0, 0, 50, 20, 0, 0, Mission.CheckTime.CheckAtEndOfLevel);
			// Zeroing the day of the last roll makes CheckForDailyMissions roll again on the same
			// day, so a second mission can be put in progress.
			Set(mm, "lastMomentDailyMissionsWereShown", 0);
			mm.CheckForDailyMissions();
			Mission current = mm.CurrentDailyMission;
			// One end-of-level check counts a level for the new mission without completing it.
			mm.CheckMissionsDuringGameTime(true, false, 5, 0, 0, 0, 0, 0, Mission.CheckTime.CheckAtEndOfLevel);
			Assert.Equal(1, current.CurrentAmountOfLevelsCompleted);
			mm.CompleteMissions();	// as the end of a level does
			EventSystem.Instance.Raise(new SettingsEvent(SetToActivity.Inactive, TypeOfSettings.MUSIC));
			EventSystem.Instance.Raise(new SettingsEvent(SetToActivity.Inactive, TypeOfSettings.HIGH_QUALITY));
			save.ControlSettings = 2;
			save.AskForRating = false;
			save.Money = 777;
			Level[] levels = gm.CurrentLevelPack.LevelsOfThisPack;
			gm.CurrentLevelPack.Unlocked = false;
			levels[0].Completed = true;
			levels[0].Score = 120;
			levels[1].Unlocked = true;
			EventSystem.Instance.Raise(new SelectLevelEvent(1, false, true, TypeOfScene.NONE, TypeOfPanel.NONE));
			save.SaveLevelData();
			CarCustomization van = cm.CarData[1];
			van.Unlocked = true;
			van.CarPaints[1].Unlocked = true;
			SetPaintIndex(van, 1);
			cm.Drivers[1].Unlocked = true;
			cm.SelectedCar = 1;
			cm.SelectedDriver = 1;
			save.SaveCustomizationData();
			// Captured after all saving, so the restarted game can be compared string for string.
			string missions = mm.GetMissionManagerSaveData(), levelData = gm.GetLevelPackSaveData(), garage = cm.GetCustomizationsSaveString();

			// The singletons are built anew from saved data, so every reference is fetched again
			// below.
			RestartProcess();
			save = SaveScore.Instance;
			// Two logins count this start and the one before. Sound effects were never changed and
			// stay on.
			Assert.Equal(new object[] { 2, 777, false, true, false, 2, false },
				new object[] { save.AmountOfLogins, save.Money, save.MusicOn, save.SoundsEffectsOn, save.QualityHigh, save.ControlSettings, save.AskForRating });
			gm = GameManager.Instance;
			levels = gm.AllLevelPacks[0].LevelsOfThisPack;
			Assert.Equal(levelData, gm.GetLevelPackSaveData());
			Assert.False(gm.AllLevelPacks[0].Unlocked);
			Assert.True(levels[0].Completed && levels[0].Score == 120 && levels[1].Unlocked);
			// The level selected before saving is current again.
			Assert.Same(levels[1], gm.CurrentLevel);
			cm = CustomizationManager.Instance;
			Assert.Equal(garage, cm.GetCustomizationsSaveString());
			Assert.Same(cm.CarData[1], cm.CurrentCar);
			Assert.Same(cm.Drivers[1], cm.CurrentDriver);
			Assert.True(cm.CurrentCar.Unlocked && cm.CurrentCar.CarPaints[1].Unlocked && cm.CurrentDriver.Unlocked);
			Assert.Equal(1, cm.CurrentCar.CurrentCarPaintIndex);
			mm = MissionManager.Instance;
			Assert.Equal(missions, mm.GetMissionManagerSaveData());
			Assert.Equal(current.MissionIndex, mm.CurrentDailyMission.MissionIndex);
			Assert.Equal(1, mm.CurrentDailyMission.CurrentAmountOfLevelsCompleted);
			// The played list holds only the first mission, since the second is still in progress.
			Assert.Equal(played.ToString(), mm.GetMissionsPlayedData());
		}

		// Level data: GameManager "pack#level#key:packData..." -> LevelPack "flag|index=levelData..." -> Level "u,c,score".
		// Starting state: "3#4#0:1|0=1,1,50|1=0,0,0".
		[Theory]
		[InlineData("", "3#4#0:1|0=1,1,50|1=0,0,0")]
		[InlineData("x#y", "0#0#0:1|0=1,1,50|1=0,0,0")]
		[InlineData("1#1#0:0|1=1,0,9", "1#1#0:0|0=1,1,50|1=1,0,9")]
		[InlineData("3#4#1:0#-1:0#a:0#0:0:0#0", "3#4#0:1|0=1,1,50|1=0,0,0")]
		[InlineData("3#4#0:x|2=0,0,0|-1=0,0,0|b=0,0,0|0=0=0,0,0", "3#4#0:1|0=1,1,50|1=0,0,0")]
		[InlineData("3#4#0:5|0=0,x,-3|1=1,1|1=1,1,1,1|1=", "3#4#0:1|0=0,1,-3|1=0,0,0")]
		public void LevelSaveDataSkipsMalformedParts(string saved, string expected)
		{
			var pack = ScriptableObject.CreateInstance<LevelPack>();
			Level[] levels = { new GameObject().AddComponent<Level>(), new GameObject().AddComponent<Level>() };
			levels[0].Unlocked = levels[0].Completed = true;
			levels[0].Score = 50;
			Set(pack, "levelsOfThisPack", levels);
			var gm = Make<GameManager>("GameManager", g => Set(Set(Set(g, "allLevelPacks", new[] { pack }), "currentLevelPackIndex", 3), "currentLevelIndex", 4));
			// In the 'x#y' row both indices read as 0, and without pack data no level changes. In
			// the last row, level 0 takes unlocked 0 and score -3 while its bad completed field
			// keeps 1. Level 1 entries with two, four or no fields are dropped whole. Keys -1 and
			// 'a', out-of-range keys and parts with extra separators are skipped.
			gm.SetLevelPackSaveData(saved);
			Assert.Equal(expected, gm.GetLevelPackSaveData());
		}

		// Garage data: "driver@driverFlags(-)@car@carData(-)", car data "plate|paintIndex>flag>flag|" + six more fields.
		// Starting state: driver 1, drivers unlocked/locked, car 1, car 0 unlocked with paint 1 of (on, off), car 1 locked.
		[Theory]
		[InlineData("1@0", "1@1-0@1@|1>1>0||||||-")]
		[InlineData("x@1-1-1@y@", "0@1-1@0@|1>1>0||||||-")]
		[InlineData("1@2-@1@|x||||||-a|b", "1@0-0@1@|0>1>0||||||-|0>0||||||")]
		[InlineData("1@1-0@1@|5>0>1>1||||||", "1@1-0@1@|5>0>1||||||-")]
		public void GarageSaveDataSkipsMalformedParts(string saved, string expected)
		{
			var cars = new[] { ScriptableObject.CreateInstance<CarCustomization>(), ScriptableObject.CreateInstance<CarCustomization>() };
			cars[0].Unlocked = true;
			Set(cars[0], "carPaints", new[] { Paint(true), Paint(false) });
			SetPaintIndex(cars[0], 1);
			Set(cars[1], "carPaints", new[] { Paint(false) });
			var drivers = new[] { ScriptableObject.CreateInstance<DriverCustomization>(), ScriptableObject.CreateInstance<DriverCustomization>() };
			drivers[0].Unlocked = true;
			var cm = Make<CustomizationManager>("CustomizationManager", c => Set(Set(c, "carData", cars), "drivers", drivers));
			cm.SelectedCar = cm.SelectedDriver = 1;
			// '1@0' lacks fields and changes nothing. An 'x' for driver or car reads as 0, and a
			// third driver flag is ignored. In the last row paint index 5 is kept although car 0
			// has two paints, while the third paint flag is dropped.
			cm.SetCustomizationsSaveData(saved);
			Assert.Equal(expected, cm.GetCustomizationsSaveString());
		}

		// Mission data: "day|index=levels_packs>...|played>played"; missions 0 and 1 exist, nothing is current or played.
		[Theory]
		[InlineData("5|0=1_2", "7||")]
		[InlineData("3||", "3||")]
		[InlineData("x|0=1_2>9=1_1>a=1_1>1=x_5>1=3>0|4>y>>2", "0|0=1_2>1=0_5>1=0_0|4>2")]
		public void MissionSaveDataSkipsMalformedParts(string saved, string expected)
		{
			var mm = Make<MissionManager>("MissionManager", m => Set(Set(m, "allMissions", new[] {
				BootScene.DailyMission(0, "A", Mission.MissionGoal.TypeOfMissionGoal.None, 0, 10),
				BootScene.DailyMission(1, "B", Mission.MissionGoal.TypeOfMissionGoal.None, 0, 10) }), "lastMomentDailyMissionsWereShown", 7));
			// A string of two fields is ignored, leaving day 7 and both lists empty. In the last
			// row the day 'x' becomes 0 and missions 9 and 'a' are skipped. An unreadable count
			// becomes 0, '1=3' without its underscore gives 0_0, and mission 1 appears twice. '0'
			// alone is dropped, and played entries 'y' and empty vanish while 4 stays though no
			// mission 4 exists.
			mm.SetMissionManagerSaveData(saved);
			Assert.Equal(expected, mm.GetMissionManagerSaveData());
		}
	}
}
