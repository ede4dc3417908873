// The game scene for tests, as its scene file and assets would hold it: a truck prefab for the selected car (hit
// spots, load triggers and decks, ramp door, camera view points, arrow, driver seat), level parts and cars built
// into the boot scene's level prefabs, the loading screen, and the game scene (LevelHandler with its dashboard,
// controls, pop-up, panels and level complete panel, the player and minimap cameras, traffic), entered as the game
// enters it: SelectLevelEvent -> GameManager.SwitchScene -> loading screen -> tap.
using System;
using Bus_UI;
using Traffic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Events;
using Xunit;

namespace Tests.Support
{
	public class GameScene
	{
		public static readonly AnimationClip SitClip = new AnimationClip { name = "Sit", length = 1f };

		// Set by the scene builders at each load.
		public LevelHandler Handler;
		public Text Speed, Time, Gold, Stops, OnTime, PopupText, PopupGold, WinTotal, WinBonus, WinBonusLabel, WinOnTime;
		public Panel Win;
		public Button Ramp, Next, Pause, Resume, LoadingTap;
		public BlinkingButton Blink;
		public RCCUIController Gas, Brake;
		public PlayerCamera PlayerCam;
		public MiniMapCamera Minimap;
		public TrafficManager Traffic;

		/// <summary>After StartGame: the truck prefab becomes the selected car, the driver gets a sit clip, the
		/// first level is unlocked, and both levels get the same rules (gold: late -10, on time +20, hard brake -5,
		/// accident -15, red light -7, green light +3).</summary>
		public void Prefabs()
		{
			RCCCarControllerV2 truck = null;
			EngineHost.Build(() => { truck = Vehicle("Truck", "Truck", null, Vector3.zero); EngineHost.MakePrefab(truck.gameObject); });
			BootScene.Set(CustomizationManager.Instance.CurrentCar, "carPrefab", truck);
			BootScene.Set(CustomizationManager.Instance.CurrentDriver.Driver, "sitAnimations", new[] { SitClip });
			for (int i = 0; i < 2; i++)
				Set(Prefab(i).MyDifficulty, "goldPenaltyForArrivingTooLate", 10, "goldRewardForArrivingInTime", 20, "goldPenaltyForHardBreak", 5,
					"goldPenaltyForCausingAccident", 15, "goldPenaltyForRidingThroughRedLight", 7, "goldRewardForRidingThroughGreenLight", 3);
		}

		public static Level Prefab(int index) { return GameManager.Instance.CurrentLevelPack.LevelsOfThisPack[index]; }

		/// <summary>A ParkSpot part: the truck parks in one spot.</summary>
		public void Park(int level, float time, Vector3 at)
		{
			Part(level, Level.ParkingType.ParkSpot, time, 0, null, l => new[] { Spot(l, at, ParkingSpotTrigger.ParkingType.Truck) }, null);
		}

		/// <summary>A TruckLoadCars part: a truck spot and the level's cars to load, standing at the given places.</summary>
		public void Load(int level, float time, int money, Vector3 truckAt, params Vector3[] cars)
		{
			Part(level, Level.ParkingType.TruckLoadCars, time, money, truckAt, null, l => Array.ConvertAll(cars, at => Vehicle("Car", "Car", l.transform, at)));
		}

		/// <summary>An UnLoadcars part: a truck spot and one spot per car to unload.</summary>
		public void Unload(int level, float time, int money, Vector3 truckAt, params Vector3[] spots)
		{
			Part(level, Level.ParkingType.UnLoadcars, time, money, truckAt, l => Array.ConvertAll(spots, at => Spot(l, at, ParkingSpotTrigger.ParkingType.Car)), null);
		}

		void Part(int level, Level.ParkingType type, float time, int money, Vector3? truckAt, Func<Level, ParkingSpotTrigger[]> spots, Func<Level, RCCCarControllerV2[]> cars)
		{
			Level l = Prefab(level);
			EngineHost.Build(() =>
			{
				var part = new LevelPart { parkingType = type, TimeForThisLevelPart = time, money = money };
				if (truckAt != null) part.truckParkingSpot = Spot(l, truckAt.Value, ParkingSpotTrigger.ParkingType.Truck);
				if (spots != null) part.carParkingSpot = spots(l);
				if (cars != null) part.cars = cars(l);
				l.TheLevelParts.Add(part);
				EngineHost.MakePrefab(l.gameObject);
			});
		}

		static ParkingSpotTrigger Spot(Level level, Vector3 at, ParkingSpotTrigger.ParkingType type)
		{
			ParkingSpotTrigger spot = Add<ParkingSpotTrigger>("Spot", level.transform, at, "parkingType", type);
			BoxCollider box = spot.gameObject.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(4, 4, 8);
			return spot;
		}

		/// <summary>A vehicle: hit spots at front and back tagged with its kind, arrow, view point, seat; a truck also has
		/// its ramp door with clips, door view point, remove-traffic trigger and two load triggers behind it with decks.</summary>
		static RCCCarControllerV2 Vehicle(string name, string kind, Transform parent, Vector3 at)
		{
			Transform v = Obj(name, parent, at).transform;
			v.gameObject.AddComponent<Rigidbody>();
			v.gameObject.AddComponent<CustomizeBehaviour>();
			foreach (float z in new[] { 2.5f, -2.5f })
			{
				GameObject hit = Obj("HitSpot" + z, v, new Vector3(0, 0, z));
				hit.tag = kind;
				hit.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
			}
			var views = new[] { new PlayerVariables.CameraViewPoint { ToLookAtPoint = Obj("View", v, new Vector3(0, 3, -8)).transform, Distance = 8, Height = 3 } };
			var seat = new PlayerVariables.PassengerSeat { placeToSit = Obj("Seat", v, new Vector3(0, 1, 2)).transform };
			DirectionalArrow arrow = Add<MeshRenderer>("Arrow", v, Vector3.up * 4).gameObject.AddComponent<DirectionalArrow>();
			PlayerVariables pv = Set(v.gameObject.AddComponent<PlayerVariables>(), "theDirectionalArrow", arrow, "theCameraViewPoints", views, "placeForDriverToSit", seat);
			if (kind == "Truck")
			{
				pv.DoorObject = Add<Animation>("Door", v, new Vector3(0, 1, -3));
				Set(pv, "openAnimation", new AnimationClip { name = "Open", length = 1f }, "closeAnimation", new AnimationClip { name = "Close", length = 1f },
					"lookAtDoorViewPoint", new PlayerVariables.CameraViewPoint { ToLookAtPoint = Obj("DoorView", v, new Vector3(0, 2, -6)).transform, ForceAtLocation = true });
				pv.RemoveTrafficTrigger = Obj("RemoveTraffic", v, Vector3.zero);
				pv.loadCarTrigger = new LoadCarTrigger[2];
				for (int i = 0; i < 2; i++)
				{
					pv.loadCarTrigger[i] = Add<LoadCarTrigger>("Load" + i, v, new Vector3(0, 0, -10 * (i + 1)), "parkingSpot", Obj("Deck" + i, v, new Vector3(0, 2, 2 - 4 * i)).transform);
					BoxCollider box = pv.loadCarTrigger[i].gameObject.AddComponent<BoxCollider>();
					box.isTrigger = true;
					box.size = new Vector3(1, 1, 6);
				}
			}
			return v.gameObject.AddComponent<RCCCarControllerV2>();
		}

		/// <summary>The loading scene: its text, tap prompt and the full-screen button that goes on.</summary>
		public void BuildLoading()
		{
			GameObject container = Obj("Loading", null, Vector3.zero);
			LoadingTap = container.AddComponent<Button>();
			LoadingScreen screen = Add<LoadingScreen>("LoadingScreen", null, Vector3.zero, "loadingText", Add<Text>("Text", container.transform),
				"tabAnywhereText", Add<Text>("Tap", container.transform), "container", container, "theLoadingScreenButton", LoadingTap);
			LoadingTap.onClick.AddListener(screen.GoToScene);
		}

		/// <summary>The game scene.</summary>
		public void Build()
		{
			Transform ui = Obj("Canvas", null, Vector3.zero).transform;
			var dashboard = Add<DashboardUIHandler>("Dashboard", ui, Vector3.zero, "kmCounter", Speed = Add<Text>("Km", ui), "timeRemainingCounter", Time = Add<Text>("Time", ui),
				"passengerCounter", OnTime = Add<Text>("OnTime", ui), "happinessIcon", Add<Image>("Mood", ui), "goldEarnedText", Gold = Add<Text>("Gold", ui),
				"brakePointer", Add<Image>("BrakePointer", ui), "BusStopsToGo", Stops = Add<Text>("Stops", ui));
			GameObject ramp = Obj("Ramp", ui, Vector3.zero);
			Set(ramp.AddComponent<ChangePanelButton>(), "thePanelToGoTo", TypeOfPanel.GAME_SCREEN_PASSENGERS);
			Ramp = ramp.GetComponent<Button>();
			Blink = Set(ramp.AddComponent<BlinkingButton>(), "buttonImageToChange", ramp.AddComponent<Image>(), "timeToSwitch", 0.5f);
			var controls = Add<ControllsUIHandler>("Controls", ui, Vector3.zero, "gas", Gas = Add<RCCUIController>("Gas", ui), "brake", Brake = Add<RCCUIController>("Brake", ui),
				"left", Add<RCCUIController>("Left", ui), "right", Add<RCCUIController>("Right", ui), "handbrake", Add<RCCUIController>("Handbrake", ui),
				"steeringWheel", Obj("Wheel", ui, Vector3.zero).AddComponent<RectTransform>(), "openDoorsButton", ramp);
			var popup = Add<PenaltyRewardHandler>("Popup", ui, Vector3.zero, "startScale", 0f, "endScale", 1f, "transitionTimer", 0.25f, "stayInScreenTimer", 1f);
			Set(popup, "displayEventText", PopupText = Add<Text>("Event", popup.transform), "penaltyRewardText", PopupGold = Add<Text>("Amount", popup.transform));
			Win = Add<LevelCompletePanel>("Win", ui, Vector3.zero, "myType", TypeOfPanel.GAME_SCREEN_WIN, "amountOfPassengerText", Add<Text>("Cars", ui),
				"feeEarnedText", WinOnTime = Add<Text>("OnTimeBonus", ui), "happinessBonusText", Add<Text>("Happiness", ui), "penaltyOrBonusText", WinBonusLabel = Add<Text>("BonusLabel", ui),
				"totalPenaltyOrBonusText", WinBonus = Add<Text>("Bonus", ui), "totalGoldEarnedText", WinTotal = Add<Text>("Total", ui));
			Panel[] panels = { Add<Panel>("Controls", ui, Vector3.zero, "myType", TypeOfPanel.GAME_SCREEN_CONTROLS), Add<Panel>("Passengers", ui, Vector3.zero, "myType", TypeOfPanel.GAME_SCREEN_PASSENGERS),
				Add<Panel>("Pause", ui, Vector3.zero, "myType", TypeOfPanel.GAME_SCREEN_PAUSE), Win };
			foreach (Panel p in panels) Set(p, "container", Obj("Container", p.transform, Vector3.zero));
			Next = Add<Button>("Next", Get<GameObject>(Win, "container").transform);
			Add<SwitchPanelScriptGame>("Panels", ui, Vector3.zero, "allPanels", panels, "startingPanel", TypeOfPanel.GAME_SCREEN_CONTROLS);
			Pause = Add<SetPauseButton>("PauseButton", ui, Vector3.zero, "setPauseToThisActivity", SetToActivity.Active).GetComponent<Button>();
			Resume = Add<SetPauseButton>("ResumeButton", ui, Vector3.zero, "setPauseToThisActivity", SetToActivity.Inactive).GetComponent<Button>();
			PlayerCam = Obj("Camera", null, Vector3.zero).AddComponent<PlayerCamera>();
			PlayerCam.gameObject.AddComponent<Camera>();
			Minimap = Add<MiniMapCamera>("MinimapCamera", null, Vector3.up * 50);
			GameObject trafficCar = Obj("Traffic car", null, Vector3.zero);
			trafficCar.AddComponent<TrafficCar>();
			EngineHost.MakePrefab(trafficCar);
			Traffic = Add<TrafficManager>("TrafficManager", null, Vector3.zero, "theWayPointManager", Add<WayPointManager>("WayPoints", null));
			Set(Get<object>(Traffic, "carTraffic"), "prefabs", new TrafficClass[] { trafficCar.GetComponent<TrafficCar>() });
			Handler = Add<LevelHandler>("LevelHandler", null, Vector3.zero, "theDashboardHandler", dashboard, "theControllsHandler", controls, "thePenaltyRewardHandler", popup,
				"theLevelCompletePanel", Win, "theTrafficManager", Traffic, "theCamera", PlayerCam);
			Next.onClick.AddListener(Handler.GoToNextLevel);
		}

		/// <summary>Chooses a level that goes to the game scene, as a level button does, and taps through the loading screen.</summary>
		public void Enter(int level)
		{
			EventSystem.Instance.Raise(new SelectLevelEvent(level, false, true, TypeOfScene.GAME, TypeOfPanel.NONE));
			Tap();
		}

		/// <summary>Waits for the loading screen's tap prompt, taps, and lets the scene start.</summary>
		public void Tap()
		{
			Assert.True(EngineHost.RunUntil(() => LoadingTap != null, 5));
			EngineHost.Frame();
			Assert.True(EngineHost.RunUntil(() => LoadingTap.enabled, 60));
			LoadingTap.Click();
			EngineHost.Frames(2);
		}

		// In-game state, read from the handler.
		public Level Copy { get { return Get<Level>(Handler, "currentLevel"); } }
		public RCCCarControllerV2 Driven { get { return Get<RCCCarControllerV2>(Handler, "currentController"); } }
		public RCCCarControllerV2 Truck { get { return Get<RCCCarControllerV2>(Handler, "truckCarController"); } }
		public PlayerVariables TruckVariables { get { return Truck.GetComponent<PlayerVariables>(); } }
		public Transform ArrowTarget { get { return Driven.GetComponent<PlayerVariables>().TheDirectionalArrow.Target; } }

		/// <summary>A spot of the level copy: the car spot i of a part, or its truck spot (i = -1).</summary>
		public ParkingSpotTrigger Spot(int part, int i = 0)
		{
			LevelPart p = Copy.TheLevelParts[part];
			return i < 0 ? p.truckParkingSpot : p.carParkingSpot[i];
		}

		/// <summary>Puts a vehicle on a place (as driving there would) and runs a frame for physics to report it.</summary>
		public static void Move(Component vehicle, Component onto)
		{
			vehicle.transform.position = onto.transform.position;
			vehicle.transform.rotation = onto.transform.rotation;
			EngineHost.Frame();
		}

		static GameObject Obj(string name, Transform parent, Vector3 at)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = at;
			return go;
		}

		static T Add<T>(string name, Transform parent) where T : Component { return Add<T>(name, parent, Vector3.zero); }

		static T Add<T>(string name, Transform parent, Vector3 at, params object[] fields) where T : Component
		{
			return Set(Obj(name, parent, at).AddComponent<T>(), fields);
		}

		static T Set<T>(T target, params object[] fields)
		{
			for (int i = 0; i < fields.Length; i += 2) BootScene.Set(target, (string)fields[i], fields[i + 1]);
			return target;
		}

		public static T Get<T>(object target, string field) { return (T)GameTest.Get(target, field); }
	}
}
