/*
 * Plays levels of the game scene end to end through the GameScene helper g. Play starts the game
 * with g's loading and game builders, lets the test add level parts, then enters the first level.
 * Drive holds the on-screen pedals for a number of frames, at 60 frames a second, and Raise raises
 * an event several times. The tests cover the camera's far clip, parking parts with timers,
 * penalties and rewards, loading and unloading cars by ramp, finishing and the next level, pause,
 * the score formula, and the once-only late and hard-brake penalties.
 */
using System;
using Bus_UI;
using Tests.Support;
using Traffic;
using UnityEngine;
using WelbeVel.Events;
using Xunit;

namespace Tests
{
	public class LevelTests : GameTest
	{
		/// <summary>
		/// xUnit makes a new test object for each test, so each test gets its own GameScene.
		/// </summary>
		readonly GameScene g = new GameScene();

		/// <summary>Starts the game, gives the levels their parts and plays the first level through the loading screen.</summary>
		void Play(Action parts)
		{
			StartGame(loading: g.BuildLoading, game: g.Build);
			// parts runs after g.Prefabs and before g.Enter(0), so whatever it adds is in place
			// when the first level is entered.
			g.Prefabs();
			parts();
			g.Enter(0);
		}

		/// <summary>Holds the on-screen gas and brake pedals as given for a number of frames.</summary>
		void Drive(bool gas, bool brake, int frames)
		{
			g.Gas.pressing = gas;
			g.Brake.pressing = brake;
			EngineHost.Frames(frames);
		}

		static void Raise(BaseEvent e, int times = 1)
		{
			// times of 0 raises nothing, which the score theory relies on for rows without green
			// lights or accidents.
			for (int i = 0; i < times; i++) EventSystem.Instance.Raise(e);
		}

		[Theory]
		[InlineData(SetToActivity.Active, 500f)]
		[InlineData(SetToActivity.Inactive, 125f)]
		public void GameCameraFarClipFollowsTheQualitySetting(SetToActivity quality, float farClip)
		{
			// The quality setting is raised inside parts, before the level is entered: 500 for
			// high quality, 125 otherwise.
			Play(() =>
			{
				g.Park(0, 60f, new Vector3(0, 0, 100));
				Raise(new SettingsEvent(quality, TypeOfSettings.HIGH_QUALITY));
			});
			Assert.Equal(farClip, g.PlayerCam.GetComponent<Camera>().farClipPlane);
		}

		[Fact]
		public void TruckDrivesALevelToItsSpotsWithTimersPenaltiesRewardsAndTheDashboard()
		{
			Play(() =>
			{
				// The first part has only 1 s, so it runs late during the 3 s drive; the second
				// has 60 s. The truck spawns at the level's spawn point.
				g.Park(0, 1f, new Vector3(0, 0, 100));
				g.Park(0, 60f, new Vector3(100, 0, 100));
				GameScene.Prefab(0).spawnPoint.position = new Vector3(5, 0, 0);
			});
			RCCCarControllerV2 truck = g.Truck;
			Assert.Same(truck, g.Driven);
			Assert.Equal("Truck(Clone)", truck.name);
			Assert.Equal(new Vector3(5, 0, 0), truck.transform.position);
			Assert.Equal("Level 1(Clone)", g.Copy.name);
			Assert.Same(g.Spot(0).transform, g.ArrowTarget);
			// Only the current part's spot is active and targeted by the arrow; Stops counts the
			// parts left, here 2.
			Assert.False(g.Spot(1).gameObject.activeSelf);
			Assert.Equal("2", g.Stops.text);
			AnimatedPerson driver = GameScene.Get<AnimatedPerson>(g.Handler, "theDriver");
			Assert.Same(g.TruckVariables.PlaceForDriverToSit.placeToSit, driver.transform.parent);

			Drive(true, false, 180);	// 3 s of gas: the 1 s part runs out
			Assert.True(int.Parse(g.Speed.text) > 40);
			// Two seconds past the 1 s limit, lateness costs 10 gold and one from the on-time
			// count.
			Assert.Equal("-00:02", g.Time.text);
			Assert.Equal("You're late !", g.PopupText.text);
			Assert.Equal("-10", g.Gold.text);
			Assert.Equal("-1", g.OnTime.text);
			// 72 frames of braking from over 40 km/h count as a hard brake: -5 more, to -15.
			Drive(false, true, 72);
			Assert.Equal("Hard Brake!", g.PopupText.text);
			Assert.Equal("-5 Gold", g.PopupGold.text);
			Assert.Equal("-15", g.Gold.text);
			Assert.Same(GameScene.SitClip, driver.GetComponent<Animation>().clip);
			Assert.True(driver.GetComponent<Animation>().isPlaying);	// the 1 s sit clip goes on

			// From -15 to -34 with +3 for the green light, the accident and red light cost 22
			// together; at the 15 an accident costs in the score theory, the red light costs 7.
			Raise(new CausedTrafficAccident());
			Raise(new ThroughRedLightEvent());
			Raise(new ThroughGreenLightEvent());
			Assert.Equal("Through a green light!", g.PopupText.text);
			Assert.Equal("+3 Gold", g.PopupGold.text);
			Assert.Equal("-34", g.Gold.text);

			GameScene.Move(truck, g.Spot(0));	// late: no reward, the next spot
			Assert.False(g.Spot(0).gameObject.activeSelf);
			Assert.Same(g.Spot(1).transform, g.ArrowTarget);
			Assert.Equal("1", g.Stops.text);
			// The late arrival takes one more from the on-time count, -1 to -2.
			Assert.Equal("-2", g.OnTime.text);
			GameScene.Move(truck, g.Spot(1));
			// Arriving on time pays 20, -34 to -14, and adds one to the on-time count. The last
			// part done, the win screen shows.
			Assert.Equal("Right on time!", g.PopupText.text);
			Assert.Equal("+20 Gold", g.PopupGold.text);
			Assert.Equal("-14", g.Gold.text);
			Assert.Equal("-1", g.OnTime.text);
			Assert.True(g.Win.IsVisable());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TruckLoadsCarsUpTheRampAndUnloadsThemToTheirSpots()
		{
			Play(() =>
			{
				// Part 0 loads two cars for a 50 gold reward; part 1 unloads them for 30. Each
				// call gets the truck's spot first and then the cars' spots.
				g.Load(0, 60f, 50, new Vector3(0, 0, 40), new Vector3(20, 0, 0), new Vector3(-20, 0, 0));
				g.Unload(0, 60f, 30, new Vector3(100, 0, 40), new Vector3(130, 0, 40), new Vector3(150, 0, 40));
			});
			RCCCarControllerV2 truck = g.Truck, car1 = g.Copy.TheLevelParts[0].cars[0], car2 = g.Copy.TheLevelParts[0].cars[1];
			PlayerVariables pv = g.TruckVariables;
			Assert.Same(g.Spot(0, -1).transform, g.ArrowTarget);
			// The ramp button only appears once the truck is on its spot.
			Assert.False(g.Ramp.gameObject.activeSelf);
			GameScene.Move(truck, g.Spot(0, -1));
			Assert.True(g.Ramp.gameObject.activeSelf);

			// Opening the ramp plays the door animation, freezes the truck and turns the camera to
			// the door; 125 frames later the first car is driven.
			g.Ramp.Click();
			Assert.Equal(PlayerVariables.RampType.Open, pv.rampState);
			Assert.True(pv.DoorObject.IsPlaying("OpenAnimation"));
			Assert.True(truck.GetComponent<Rigidbody>().isKinematic);
			Assert.Same(pv.LookAtDoorViewPoint.ToLookAtPoint, g.PlayerCam.followAndLookAt);
			EngineHost.Frames(125);	// after the 2 s, the first car is driven to the truck
			Assert.Same(car1, g.Driven);
			Assert.False(truck.enabled);
			Assert.Same(pv.loadCarTrigger[0].transform, g.ArrowTarget);
			GameScene.Move(car1, pv.loadCarTrigger[0]);
			// A loaded car is parented to its load spot on the truck.
			Assert.Same(pv.loadCarTrigger[0].parkingSpot, car1.transform.parent);
			Assert.Equal("50", g.Gold.text);
			EngineHost.Frames(95);
			Assert.Same(car2, g.Driven);
			GameScene.Move(car2, pv.loadCarTrigger[1]);
			EngineHost.Frames(95);	// all loaded: on time, the button blinks, the timer waits for the ramp
			Assert.Equal("120", g.Gold.text);
			Assert.True(g.Blink.enabled);
			string time = g.Time.text;
			EngineHost.Frames(60);
			// Once all cars are loaded the timer stays put until the ramp is clicked.
			Assert.Equal(time, g.Time.text);

			g.Ramp.Click();	// the ramp closes and the truck drives on
			Assert.Equal(PlayerVariables.RampType.Close, pv.rampState);
			Assert.Same(truck, g.Driven);
			Assert.False(g.Ramp.gameObject.activeSelf);
			EngineHost.Frames(125);
			Assert.Same(g.Spot(1, -1).transform, g.ArrowTarget);
			GameScene.Move(truck, g.Spot(1, -1));
			g.Ramp.Click();
			EngineHost.Frames(125);	// the last car loaded comes off first
			Assert.Same(car2, g.Driven);
			// The unloaded car leaves the truck's hierarchy.
			Assert.Null(car2.transform.parent);
			Assert.Same(g.Spot(1).transform, g.ArrowTarget);
			GameScene.Move(car2, g.Spot(1));
			EngineHost.Frames(95);
			Assert.Same(car1, g.Driven);
			GameScene.Move(car1, g.Spot(1, 1));
			EngineHost.Frames(95);
			Assert.Equal("200", g.Gold.text);
			Assert.True(g.Win.IsVisable());
			// The win total is gold plus 25 per on-time part: 200 + 2 × 25 = 250.
			Assert.Equal("250", g.WinTotal.text);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void UnloadPartWithFewerSpotsThanCarsOnTheTruckEndsWhenItsSpotsAreUsed()
		{
			Play(() =>
			{
				// Two cars go on the truck, but the unload part has a single spot after the
				// truck's, so one car is never unloaded.
				g.Load(0, 60f, 0, new Vector3(0, 0, 40), new Vector3(20, 0, 0), new Vector3(-20, 0, 0));
				g.Unload(0, 60f, 30, new Vector3(100, 0, 40), new Vector3(130, 0, 40));
			});
			RCCCarControllerV2 truck = g.Truck, car1 = g.Copy.TheLevelParts[0].cars[0], car2 = g.Copy.TheLevelParts[0].cars[1];
			GameScene.Move(truck, g.Spot(0, -1));
			g.Ramp.Click();
			EngineHost.Frames(125);
			GameScene.Move(car1, g.TruckVariables.loadCarTrigger[0]);
			EngineHost.Frames(95);
			GameScene.Move(car2, g.TruckVariables.loadCarTrigger[1]);
			EngineHost.Frames(95);
			g.Ramp.Click();
			EngineHost.Frames(125);
			GameScene.Move(truck, g.Spot(1, -1));
			g.Ramp.Click();
			EngineHost.Frames(125);
			GameScene.Move(car2, g.Spot(1));
			EngineHost.Frames(95);	// the part's only spot is used: the level ends
			Assert.True(g.Win.IsVisable());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void FinishingScoresSavesAndUnlocksAndNextPlaysTheNextLevelInPlaceThenGoesBackToLevelSelect()
		{
			Play(() =>
			{
				// Each of the first two levels has one parking part; level 2's spawn point is
				// moved so its truck can be told apart.
				g.Park(0, 60f, new Vector3(0, 0, 100));
				g.Park(1, 60f, new Vector3(0, 0, 100));
				GameScene.Prefab(1).spawnPoint.position = new Vector3(-5, 0, 0);
			});
			int money = SaveScore.Instance.Money;
			Mission daily = MissionManager.Instance.CurrentDailyMission;
			Level firstCopy = g.Copy;
			Drive(true, false, 180);	// over 40 km/h, no mistake, time to spare: any of the boot scene's daily missions is met
			GameScene.Move(g.Truck, g.Spot(0));
			Assert.True(g.Win.IsVisable());
			// 45 is the 20 driving bonus plus 25 for arriving on time, as in the score theory's
			// first row.
			Assert.Equal("45", g.WinTotal.text);
			Assert.Equal("25", g.WinOnTime.text);
			Assert.Equal("Driving Bonus", g.WinBonusLabel.text);
			Assert.Equal("+20", g.WinBonus.text);
			Assert.Equal(45, GameScene.Prefab(0).Score);
			Assert.True(GameScene.Prefab(0).Completed);
			Assert.True(GameScene.Prefab(1).Unlocked);
			Assert.Contains("0=1,1,45|1=1,0,0", PlayerPrefs.GetString("LevelSaveData"));
			Assert.Equal(Mission.Completion.Completed, daily.CompletedState);
			// Money grows by the level score plus the first reward of the daily mission completed.
			Assert.Equal(money + 45 + daily.AllMissionRewardsOfThisMission[0].AmountOrIndex, SaveScore.Instance.Money);

			Drive(false, false, 30);
			g.Next.Click();
			EngineHost.Frames(120);	// 2 s behind the loading screen: the level restarted in place waits for the tap
			g.Tap();
			Assert.Equal("01:00", g.Time.text);
			// Unity's overloaded == reports the first level's destroyed copy as null.
			Assert.True(firstCopy == null);
			Assert.Equal("Level 2(Clone)", g.Copy.name);
			// Only one car controller is left, so the next level's copy replaced the old one
			// rather than adding a second truck.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<RCCCarControllerV2>());
			Assert.Equal(new Vector3(-5, 0, 0), g.Truck.transform.position);
			Assert.False(g.Win.IsVisable());
			Assert.False(GameManager.Instance.Pause);
			GameScene.Move(g.Truck, g.Spot(0));
			Assert.Equal("45", g.WinTotal.text);	// the counters started afresh

			g.Next.Click();	// after the pack's last level: back to its level select
			Assert.Equal(TypeOfPanel.LEVEL_SELECT, GameManager.Instance.ForcedStartingPanel);
			g.Tap();
			Assert.Equal(Constants.MENU_SCREEN_SCENE_NUMBER, Application.loadedLevel);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void PauseStopsTheLevelCarCameraAndTrafficAndResumeGoesOn()
		{
			// The spot is 500 units away, so the truck cannot reach it during the test.
			Play(() => g.Park(0, 60f, new Vector3(0, 0, 500)));
			var traffic = GameScene.Get<TrafficManager.TrafficGroup>(g.Traffic, "carTraffic");
			Drive(true, false, 30);
			g.Pause.Click();
			Assert.True(GameManager.Instance.Pause);
			Vector3 at = g.Truck.transform.position, cam = g.PlayerCam.transform.position;
			float fieldOfView = g.PlayerCam.GetComponent<Camera>().fieldOfView;
			string time = g.Time.text;
			float spawn = traffic.TimeTillNextSpawns;
			EngineHost.Frames(60);
			Assert.Equal(at, g.Truck.transform.position);
			Assert.Equal(cam, g.PlayerCam.transform.position);
			Assert.Equal(fieldOfView, g.PlayerCam.GetComponent<Camera>().fieldOfView);
			Assert.Equal(time, g.Time.text);
			// The traffic group's spawn countdown is read before and after to show traffic stops
			// while paused too.
			Assert.Equal(spawn, traffic.TimeTillNextSpawns);

			g.Resume.Click();
			EngineHost.Frames(60);
			Assert.False(GameManager.Instance.Pause);
			Assert.False(GameScene.Get<bool>(g.PlayerCam, "pause"));
			// Resuming lets the truck move more than one unit in 60 frames; the timer and spawn
			// countdown run again.
			Assert.True(g.Truck.transform.position.z > at.z + 1);
			Assert.NotEqual(time, g.Time.text);
			Assert.True(traffic.TimeTillNextSpawns < spawn);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Theory]
		[InlineData(0, 0, false, 45)]	// on time: +20, and 25 for the on-time arrival
		[InlineData(0, 4, false, 0)]	// 20 - 4 * 15 + 25 is below zero: 0
		[InlineData(20, 0, true, 50)]	// late: -10 + 20 * 3; a negative on-time count takes nothing off
		public void LevelScoreIsGoldPlusTheOnTimeBonusAndNeverBelowZero(int greenLights, int accidents, bool late, int score)
		{
			Play(() => g.Park(0, late ? 0.5f : 60f, new Vector3(0, 0, 100)));
			Raise(new ThroughGreenLightEvent(), greenLights);
			Raise(new CausedTrafficAccident(), accidents);
			// 60 frames let the 0.5 s timer run out in the late row before the truck arrives.
			EngineHost.Frames(60);
			GameScene.Move(g.Truck, g.Spot(0));
			Assert.Equal(score.ToString(), g.WinTotal.text);
			Assert.Equal(score, GameScene.Prefab(0).Score);
		}

		[Fact]
		public void LatePenaltyComesOncePerPartWhileItsTimerRunsOnBelowZero()
		{
			Play(() =>
			{
				g.Park(0, 0.5f, new Vector3(0, 0, 100));
				g.Park(0, 0.5f, new Vector3(100, 0, 100));
			});
			// After 150 frames, 2.5 s, the first 0.5 s part is 2 s over, yet it has been penalised
			// just once.
			EngineHost.Frames(150);
			Assert.Equal("-00:02", g.Time.text);
			Assert.Equal("-10", g.Gold.text);
			Assert.Equal("-1", g.OnTime.text);
			GameScene.Move(g.Truck, g.Spot(0));
			EngineHost.Frames(150);
			// The late arrival takes one off the on-time count, and the second part, also over,
			// adds a single -10 and another -1: -20 and -3.
			Assert.Equal("-20", g.Gold.text);
			Assert.Equal("-3", g.OnTime.text);
		}

		[Fact]
		public void HardBrakeIsPenalisedOncePerBrakingUntilTheMeterHasDrained()
		{
			Play(() => g.Park(0, 60f, new Vector3(0, 0, 500)));
			Drive(true, false, 180);
			// The first hard brake costs 5. Coasting 120 frames lets the meter drain, so the next
			// hard brake is charged again, to -10.
			Drive(false, true, 72);
			Assert.Equal("-5", g.Gold.text);
			Drive(false, false, 120);
			Drive(true, false, 120);
			Drive(false, true, 72);
			Assert.Equal("-10", g.Gold.text);
		}
	}
}
