/*
 * Drives the mission system through its public calls and through a started game. A daily mission
 * is rolled from the saved day, shown on an animated main-menu card, checked against play figures,
 * paid for, written back into the save string and announced by a sliding banner. The Manager
 * helper injects the mission list, loads a save string and only then initialises. The theories
 * tabulate several rules: how each goal type compares its figure, how duration and check time pick
 * the outcome, and how availability rules and the once-a-day rule limit the roll.
 */
using System;
using System.Linq;
using Bus_UI;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using C = Mission.Completion;
using G = Mission.MissionGoal.TypeOfMissionGoal;
using T = Mission.CheckTime;

namespace Tests
{
	public class MissionTests : GameTest
	{
		/// <summary>
		/// Whole days elapsed since a fixed reference day. The cast applies to TotalSeconds before
		/// the integer division by 86 400, so partial days are dropped. This is the number the
		/// mission save string starts with.
		/// </summary>
		static int Today { get { return (int)(DateTime.Now - new DateTime(2015, 1, 1)).TotalSeconds / (60 * 60 * 24); } }

		static RectTransform Rect(string name, float y)
		{
			var rt = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
			rt.localPosition = new Vector3(0f, y, 0f);
			return rt;
		}

		/// <summary>A MissionManager holding these missions, given this save string, then initialised as at a start.</summary>
		static MissionManager Manager(string saved, params Mission[] missions)
		{
			// Initialize reads the saved day to decide whether to roll, so the save string has to
			// be in place first; DailyMissionIsRolledOnceADay depends on that order.
			var mm = Make<MissionManager>("MissionManager", m => Set(m, "allMissions", missions));
			mm.SetMissionManagerSaveData(saved);
			mm.Initialize();
			return mm;
		}

		[Fact]
		public void DailyMissionIsShownCheckedAtItsTimePaidAndAnnounced()
		{
			MainMenuPanel panel = null;
			MissionCompletedLabel label = null;
			GameObject done = null, notDone = null;
			StartGame(menu: () =>
			{
				done = new GameObject("Completed");
				notDone = new GameObject("ToDo");
				panel = Make<MainMenuPanel>("MainMenuPanel", p =>
				{
					var container = new GameObject("Container");
					container.SetActive(false);
					Set(Set(p, "myType", TypeOfPanel.MAIN_MENU), "container", container);
					Set(Set(Set(p, "dailyMissionContainer", Rect("Card", 0f)), "startY", -200f), "transitionTime", 0.5f);
					Set(Set(p, "basicDailyMissionScreen", new GameObject("Basic")), "infoDailyMissionScreen", new GameObject("Info"));
					Set(Set(Set(p, "infoText", Make<Text>("Info")), "missionTitle", Make<Text>("Title")), "missionRewardInGold", Make<Text>("Gold"));
					Set(Set(p, "turnOnObjectsWhenMissionIsCompleted", new[] { done }), "turnOffObjectsWhenMissionIsCompleted", new[] { notDone });
				});
				Make<SwitchPanelScript>("Panels", s => Set(Set(s, "allPanels", new Panel[] { panel }), "startingPanel", TypeOfPanel.MAIN_MENU));
				label = Make<MissionCompletedLabel>("MissionCompleted", l =>
				{
					Set(Set(l, "missionCompletedContainer", Rect("Banner", 0f)), "missionTitle", Make<Text>("Banner title"));
					Set(Set(Set(Set(l, "transitionTime", 0.5f), "timeToStayInScreen", 1f), "startY", 300f), "endY", 100f);
				});
			});
			MissionManager mm = MissionManager.Instance;
			Mission m = mm.CurrentDailyMission;
			// Expected reward of the boot scene's daily mission, picked by its index: index 1
			// expects 150 gold.
			int gold = new[] { 100, 150, 200 }[m.MissionIndex];
			Assert.True(m.DailyMission);
			Assert.Equal(C.Completable, m.CompletedState);
			var card = (RectTransform)Get(panel, "dailyMissionContainer");
			var banner = (RectTransform)Get(label, "missionCompletedContainer");
			// The first frame only starts the card's slide, so the card is still at startY (-200).
			// The banner, with nothing completed yet, waits at its startY (300).
			EngineHost.Frame(0.1f);
			Assert.Equal(new[] { -200f, 300f }, new[] { card.localPosition.y, banner.localPosition.y });
			EngineHost.Frame(0.1f);
			// The slide is linear over transitionTime 0.5: one 0.1 s step moves 200 × 0.1 / 0.5 =
			// 40 units, from -200 to -160.
			Assert.Equal(-160f, card.localPosition.y, 3);
			EngineHost.Frames(4, 0.1f);
			Assert.Equal(0f, card.localPosition.y);
			Assert.Equal(new[] { m.NameOfMission, m.MissionDescription, gold.ToString() },
				new[] { "missionTitle", "infoText", "missionRewardInGold" }.Select(f => ((Text)Get(panel, f)).text));
			Assert.True(notDone.activeSelf && !done.activeSelf);

			// Figures that meet every example goal: not checked during driving, met at the end of the level.
			mm.CheckMissionsDuringGameTime(false, false, 0, 0, 50, 20, 0, 0, T.CheckDuringGameUpdate);
			Assert.Equal(C.Completable, m.CompletedState);
			mm.CheckMissionsDuringGameTime(true, false, 0, 0, 50, 20, 0, 0, T.CheckAtEndOfLevel);
			Assert.Equal(C.Completed, m.CompletedState);
			// The balance equals the reward alone, so the started game held no money before it.
			Assert.Equal(gold, SaveScore.Instance.Money);
			// Completion rewrites the save at once: today's day, an empty in-progress list and
			// this mission's index in the played list.
			Assert.Equal(Today + "||" + m.MissionIndex, PlayerPrefs.GetString("MissionSaveData"));
			Assert.True(done.activeSelf && !notDone.activeSelf);
			Assert.Equal("Mission Completed:\n" + m.NameOfMission, ((Text)Get(label, "missionTitle")).text);
			EngineHost.Frames(2, 0.1f);
			Assert.InRange(banner.localPosition.y, 100.001f, 299.999f);
			EngineHost.Frames(4, 0.1f);
			Assert.Equal(100f, banner.localPosition.y);
			WelbeVel.Events.EventSystem.Instance.Raise(new MissionCompletionEvent(m));	// another completion while it is in: its own full time
			// Twelve frames (1.2 s) exceed the one-second timeToStayInScreen, so a banner still at
			// 100 shows the second completion got a stay after the first.
			EngineHost.Frames(12, 0.1f);
			Assert.Equal(100f, banner.localPosition.y);
			EngineHost.Frames(20, 0.1f);
			// The next two seconds cover the rest of that stay and the 0.5 s slide back to startY.
			Assert.Equal(300f, banner.localPosition.y);
			mm.CompleteMissions();
			Assert.Equal(C.Completed, m.CompletedState);
			Assert.Empty(EngineHost.Exceptions);
		}

		// Each goal compares its own figure strictly with the border (5); the other figures sit at the border.
		[Theory]
		[InlineData(G.None, 0, "111")]
		[InlineData(G.More_Than_This_Levels_Completed, 0, "001")]
		[InlineData(G.More_Than_This_Level_Packs_Completed, 1, "001")]
		[InlineData(G.Less_Than_This_Mistakes, 2, "100")]
		[InlineData(G.More_Than_This_Mistakes, 2, "001")]
		[InlineData(G.Less_Than_This_Passengers, 3, "100")]
		[InlineData(G.More_Than_This_Passengers, 3, "001")]
		[InlineData(G.Less_Than_This_Speed, 4, "100")]
		[InlineData(G.More_Than_This_Speed, 4, "001")]
		[InlineData(G.Less_Than_This_Time_Left_For_Level, 5, "100")]
		[InlineData(G.More_Than_This_Time_Left_For_Level, 5, "001")]
		[InlineData(G.Less_Than_This_Time_Left_For_Level_Part, 6, "100")]
		[InlineData(G.More_Than_This_Time_Left_For_Level_Part, 6, "001")]
		[InlineData(G.Less_Than_This_Happiness, 7, "100")]
		[InlineData(G.More_Than_This_Happiness, 7, "001")]
		public void GoalComparesItsFigureStrictly(G type, int figure, string matchedAt456)
		{
			var goal = new Mission.MissionGoal { MyTypeOfMission = type, MissionBorder = 5 };
			string result = "";
			// Builds one character per value 4, 5 and 6, where '1' means matched. For
			// More_Than_This_Speed at figure 4: 4>5 no, 5>5 no, 6>5 yes, giving '001'. The
			// Less_Than kinds give '100', and None matches all three.
			for (int v = 4; v <= 6; v++)
			{
				// Positions follow IsMatched's parameters as the rows use them: 0 levels, 1 packs,
				// 2 mistakes, 3 passengers, 4 speed, 5 time left for the level, 6 for the level
				// part, 7 happiness.
				int[] f = { 5, 5, 5, 5, 5, 5, 5, 5 };
				f[figure] = v;
				result += goal.IsMatched(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7]) ? "1" : "0";
			}
			Assert.Equal(matchedAt456, result);
		}

		// A daily mission (goal: speed above 10, checked at its time) after one check at callTime; gold paid only when completed.
		[Theory]
		[InlineData(T.CheckAtEndOfLevel, T.CheckAtEndOfLevel, Mission.Duration.Always, true, C.Completed, 1)]
		[InlineData(T.CheckAtEndOfLevel, T.CheckAtEndOfLevel, Mission.Duration.Always, false, C.Failed_Mission, 1)]
		[InlineData(T.CheckAtEndOfLevel, T.CheckAtEndOfLevel, Mission.Duration.Once, true, C.Completed, 1)]
		[InlineData(T.CheckAtEndOfLevel, T.CheckAtEndOfLevel, Mission.Duration.Once, false, C.Completable, 1)]
		[InlineData(T.CheckAtEndOfLevel, T.CheckAtEndOfLevel, Mission.Duration.Never, true, C.Failed_Mission, 1)]
		[InlineData(T.CheckAtEndOfLevel, T.CheckAtEndOfLevel, Mission.Duration.Never, false, C.Completed, 1)]
		[InlineData(T.CheckDuringGameUpdate, T.CheckDuringGameUpdate, Mission.Duration.Always, true, C.Completable, 1)]
		[InlineData(T.CheckDuringGameUpdate, T.CheckDuringGameUpdate, Mission.Duration.Always, false, C.Failed_Mission, 1)]
		[InlineData(T.CheckDuringGameUpdate, T.CheckDuringGameUpdate, Mission.Duration.Once, true, C.Completed, 1)]
		[InlineData(T.CheckDuringGameUpdate, T.CheckDuringGameUpdate, Mission.Duration.Never, false, C.Completable, 1)]
		[InlineData(T.CheckDuringGameUpdate, T.CheckAtEndOfLevel, Mission.Duration.Always, true, C.Completed, 1)]
		[InlineData(T.CheckAtEndOfLevelPart, T.CheckAtEndOfLevelPart, Mission.Duration.Always, true, C.Completed, 1)]
		[InlineData(T.CheckAtStartOfGame, T.CheckAtStartOfGame, Mission.Duration.Always, true, C.Completed, 1)]
		[InlineData(T.CheckAtEndOfLevel, T.CheckDuringGameUpdate, Mission.Duration.Once, true, C.Completable, 0)]
		[InlineData(T.CheckAtEndOfLevelPack, T.CheckAtEndOfLevel, Mission.Duration.Once, true, C.Completable, 0)]
		[InlineData(T.NeverCheck, T.NeverCheck, Mission.Duration.Once, true, C.Completable, 0)]
		public void DurationAndCheckTimeDecideTheOutcome(T missionTime, T callTime, Mission.Duration duration, bool met, C expected, int levelsCounted)
		{
			Mission asset = BootScene.DailyMission(3, "Fast", G.More_Than_This_Speed, 10, 40);
			asset.CheckThisMissionAtThisTime = missionTime;
			asset.TheMissionGoalsShouldBeMatchedDuringThisDuration = duration;
			// Day 0 is before today, so Initialize rolls, and as the only mission this one becomes
			// current.
			MissionManager mm = Manager("0||", asset);
			Mission m = mm.CurrentDailyMission;
			// Speed 11 meets the goal and 10 misses it. In these rows, Always fails on a miss and,
			// on a hit, stays Completable only under an update-time check. Once completes on a hit
			// and otherwise stays Completable. Never fails on a hit and completes at the end of a
			// level without one.
			mm.CheckMissionsDuringGameTime(true, false, 0, 0, met ? 11 : 10, 0, 0, 0, callTime);
			Assert.Equal(expected, m.CompletedState);
			// In these rows a level is counted only when the call checks the mission. The
			// end-of-level call also checks an update-timed mission, but an update call skips an
			// end-of-level one, a level call skips a pack-timed one, and NeverCheck is not
			// counted.
			Assert.Equal(levelsCounted, m.CurrentAmountOfLevelsCompleted);
			Assert.Equal(expected == C.Completed ? 40 : 0, SaveScore.Instance.Money);
			Assert.Equal(expected == C.Completed ? "3" : "", mm.GetMissionsPlayedData());
		}

		// The check reports true only for a mission it leaves completed: a Never mission fails on a full match.
		[Theory]
		[InlineData(11, C.Failed_Mission, false)]
		[InlineData(10, C.Completed, true)]
		public void CheckReportsCompletedOnlyForACompletedMission(int speed, C expected, bool reported)
		{
			Mission m = BootScene.DailyMission(3, "Slow", G.More_Than_This_Speed, 10, 40).Clone();
			m.TheMissionGoalsShouldBeMatchedDuringThisDuration = Mission.Duration.Never;
			m.CompletedState = C.Completable;
			// With Never, speed 11 hits the goal, so the mission fails and the call returns false.
			// Speed 10 misses, so it completes and returns true.
			Assert.Equal(reported, m.IsMissionCompleted(true, false, false, 0, 0, speed, 0, 0, 0));
			Assert.Equal(expected, m.CompletedState);
		}

		// Mission 5 is being played and mission 7 has been played; the only daily mission (1) names one of them in a rule.
		[Theory]
		[InlineData(null, 0, true)]
		[InlineData("notAvailableWhenTheseMissionsAreCurrentlyPlayed", 5, false)]
		[InlineData("notAvailableWhenTheseMissionsAreCurrentlyPlayed", 7, true)]
		[InlineData("notAvailableWhenTheseMissionsHaveBeenPlayed", 7, false)]
		[InlineData("notAvailableWhenTheseMissionsHaveBeenPlayed", 5, true)]
		[InlineData("notAvailableWhenTheseMissionsHaveNotBeenPlayed", 7, true)]
		[InlineData("notAvailableWhenTheseMissionsHaveNotBeenPlayed", 5, false)]
		public void DailyMissionIsRolledOnlyWhenItsRulesAllowIt(string rule, int mission, bool allowed)
		{
			Mission daily = BootScene.DailyMission(1, "Daily", G.None, 0, 10);
			if (rule != null) Set(daily, rule, new[] { mission });
			Mission current = BootScene.DailyMission(5, "Current", G.None, 0, 10);
			current.DailyMission = false;
			// The save holds day 0, mission 5 in progress with no levels or packs, and mission 7
			// played. For example, a 'have not been played' rule naming 5 refuses the roll,
			// because 5 is only in progress, while naming 7 allows it.
			MissionManager mm = Manager("0|5=0_0|7", daily, current);
			Assert.Equal(allowed, mm.CurrentDailyMission != null);
			// The day is used up either way.
			Assert.Equal(Today + "|5=0_0" + (allowed ? ">1=0_0" : "") + "|7", mm.GetMissionManagerSaveData());
		}

		[Fact]
		public void DailyRollReachesAnAllowedMissionBehindARefusedOne()
		{
			Mission refused = BootScene.DailyMission(2, "Refused", G.None, 0, 10);
			Set(refused, "notAvailableWhenTheseMissionsHaveNotBeenPlayed", new[] { 9 });
			// Twenty fresh managers each roll from day 0, and every roll must end at mission 1.
			// The refused mission 2 is passed over rather than returned, and the roll does not
			// give up.
			for (int day = 0; day < 20; day++)
				Assert.Equal(1, Manager("0||", refused, BootScene.DailyMission(1, "Daily", G.None, 0, 10)).CurrentDailyMission?.MissionIndex);
		}

		[Fact]
		public void DailyMissionIsRolledOnceADay()
		{
			MissionManager mm = Manager(Today + "||", BootScene.DailyMission(1, "Daily", G.None, 0, 10));
			// Today's day is already in the save, so no roll is made.
			Assert.Null(mm.CurrentDailyMission);
			mm.SetMissionManagerSaveData((Today - 1) + "||");
			mm.Initialize();
			Mission rolled = mm.CurrentDailyMission;
			Assert.NotNull(rolled);
			// A second Initialize on the same day keeps the very same mission object.
			mm.Initialize();
			Assert.Same(rolled, mm.CurrentDailyMission);
			Assert.Equal(Today + "|1=0_0|", mm.GetMissionManagerSaveData());
		}
	}
}
