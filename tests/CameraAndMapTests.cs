/*
 * Checks the player, orbit, fixed and free cameras, traffic buttons, the scene reset key, parking
 * gate timing and minimap zoom, each building only the objects it needs and stepping engine
 * frames. Set and Get reach private fields so prefabs can be altered before a level is entered.
 * Play uses the GameScene field to start the game and enter level 0 with one parking spot; its
 * truck callback runs before Enter, so changes to the car prefab reach the spawned truck. Frame
 * counts fit 60 frames per second: 45 frames is half of the gate's 1.5 s swing.
 */
using System;
using System.IO;
using Bus_UI;
using Tests.Support;
using Traffic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Minimap.Impl;
using Xunit;

namespace Tests
{
	public class CameraAndMapTests : GameTest
	{
		/// <summary>
		/// Action is private, so it can only be reached by name as a Unity message; the count shows
		/// how often the door was used.
		/// </summary>
		class ActionReceiver : MonoBehaviour
		{
			public int Actions;
			void Action() { Actions++; }
		}

		static Button Btn(string name, Action click)
		{
			Button b = Make<Button>(name);
			// Wrapped in a lambda so any Action can serve as the click listener.
			b.onClick.AddListener(() => click());
			return b;
		}

		static Transform At(string name, Vector3 position, Transform parent = null)
		{
			Transform t = new GameObject(name).transform;
			// SetParent with worldPositionStays false, then localPosition, so position is relative
			// to the parent when one is given.
			if (parent != null) t.SetParent(parent, false);
			t.localPosition = position;
			return t;
		}

		/// <summary>
		/// xUnit creates a new test class instance for each test, so every test gets a fresh
		/// GameScene.
		/// </summary>
		readonly GameScene g = new GameScene();

		/// <summary>Starts the game, gives the first level a spot, lets the truck prefab be changed, and plays that level.</summary>
		void Play(Action<PlayerVariables> truck = null)
		{
			StartGame(loading: g.BuildLoading, game: g.Build);
			g.Prefabs();
			g.Park(0, 60f, new Vector3(0, 0, 100));
			// Reads the current car's prefab, so anything changed here applies to the truck Enter
			// spawns.
			if (truck != null) truck(((RCCCarControllerV2)Get(CustomizationManager.Instance.CurrentCar, "carPrefab")).GetComponent<PlayerVariables>());
			g.Enter(0);
		}

		static void Near(Vector3 expected, Vector3 actual)
		{
			Assert.True(Vector3.Distance(expected, actual) < 0.05f, "expected " + expected + " but was " + actual);
		}

		[Fact]
		public void PlayerCameraFollowsTheTruckAndTheButtonStepsItsViewPoints()
		{
			Play(prefab =>		// a second view point: the cab, pinned at a fixed offset
			{
				var cab = new PlayerVariables.CameraViewPoint { ToLookAtPoint = At("Cab", new Vector3(0, 2, 2), prefab.transform), ForceAtLocation = true, Distance = 1, Height = 0.5f };
				Set(prefab, "theCameraViewPoints", new[] { prefab.TheCameraViewPoints[0], cab });
				EngineHost.MakePrefab(prefab.gameObject);
			});
			// Index 1 with addToCurrentIndex means each click steps one view forward.
			Button next = Make<SelectCameraPositionButton>("NextView", b => { Set(b, "index", 1); Set(b, "addToCurrentIndex", true); }).GetComponent<Button>();
			Transform truck = g.Truck.transform, cam = g.PlayerCam.transform;
			truck.position = new Vector3(10, 0, 5);
			EngineHost.Frames(300);
			Vector3 behind = truck.TransformPoint(new Vector3(0, 3, -8)) - truck.forward * 8 + Vector3.up * 3;	// view 0: 8 behind, 3 up
			Near(behind, cam.position);

			next.Click();
			EngineHost.Frame();
			// Height 0.5 and Distance 1 show up as a world offset (0, 0.5, 1) on the cab point,
			// reached after one frame, unlike the 300 frames given to view 0.
			Near(truck.TransformPoint(new Vector3(0, 2, 2)) + new Vector3(0, 0.5f, 1), cam.position);
			next.Click();			// past the last view: back to the first
			EngineHost.Frames(300);
			Near(behind, cam.position);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Theory]
		[InlineData(10f, -8f, 54f)]		// forward: behind, the field of view a fifth of the way to its maximum
		[InlineData(-1f, 8f, 50.4f)]	// reversing faster than the threshold: the camera swings round in front
		[InlineData(-0.5f, -8f, 50.2f)]	// reversing slowly: it stays behind
		public void PlayerCameraWidensWithSpeedAndSwingsInFrontOnlyWhenReversing(float speed, float z, float fieldOfView)
		{
			Rigidbody truck = new GameObject("Truck").AddComponent<Rigidbody>();
			PlayerCamera cam = Make<PlayerCamera>("Camera", c => c.gameObject.AddComponent<Camera>());
			cam.playerRigid = truck;
			cam.ChangeCameraViewPoint(new PlayerVariables.CameraViewPoint { ToLookAtPoint = At("View", Vector3.up, truck.transform), Distance = 8, Height = 3 });
			truck.velocity = Vector3.forward * speed;
			EngineHost.Frames(300);
			// Look point one unit up plus Height 3 gives y 4; Distance 8 puts the camera at z -8
			// behind or +8 in front.
			Near(new Vector3(0, 4, z), cam.transform.position);
			Assert.Equal(fieldOfView, cam.GetComponent<Camera>().fieldOfView, 1);
		}

		[Fact]
		public void CameraMoveButtonsMoveFreeCameraAndAddTraffic()
		{
			var car = new GameObject("TrafficCar").AddComponent<TrafficClass>();
			EngineHost.MakePrefab(car.gameObject);
			WayPointManager points = Make<WayPointManager>("WayPoints", w =>
			{
				w.TrafficCarWayPointList.Add(Make<WayPoint>("Road"));
				w.PedestriansWayPointList.Add(Make<WayPoint>("Sidewalk"));
			});
			TrafficManager traffic = Make<TrafficManager>("TrafficManager", t =>
			{
				Set(t, "theWayPointManager", points);
				foreach (string group in new[] { "carTraffic", "pedestrianTraffic" })
				{
					var cars = (TrafficManager.TrafficGroup)Get(t, group);
					Set(cars, "prefabs", new TrafficClass[] { car });
					// Both groups spawn nothing on their own, so every TrafficClass counted later
					// comes from the buttons.
					cars.MinAmount = cars.MaxAmount = 0;
				}
			});
			Transform free = At("FreeCamera", Vector3.zero);
			CameraMove move = Make<CameraMove>("CameraMove", m => { m.theCamera = free; m.theTrafficManager = traffic; });
			Button addCar = Btn("AddCar", move.AddCar), addPedestrian = Btn("AddPedestrian", move.AddPedestrian), toggle = Btn("Toggle", move.ToggleActive);
			EngineHost.Frame();

			// Left and right cancel each other out, leaving forward and up.
			move.CameraForward(); move.CameraUp(); move.CameraLeft(); move.CameraRight();
			EngineHost.Frames(60);
			move.CameraForwardCancel(); move.CameraUpCancel(); move.CameraLeftCancel(); move.CameraRightCancel();
			EngineHost.Frames(10);
			// 60 frames, one second, of movement gives 75 forward and 37.5 up; the 10 frames after
			// the cancels add nothing.
			Near(new Vector3(0, 37.5f, 75), free.position);

			toggle.Click();
			addCar.Click();
			EngineHost.Frames(2);
			// While toggled off, AddCar adds nothing; the second toggle turns it back on before
			// AddPedestrian.
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<TrafficClass>());
			toggle.Click();
			addPedestrian.Click();
			EngineHost.Frames(2);
			Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<TrafficClass>().Length);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void OrbitAndChildFixedCamerasTurnToTheirTarget()
		{
			Transform target = At("Target", new Vector3(1, 2, 3));
			RCCCameraOrbit orbit = Make<RCCCameraOrbit>("Orbit", o => { o.gameObject.AddComponent<Rigidbody>(); o.target = target; });
			RCCChildFixedCam fixedCam = Make<RCCChildFixedCam>("Fixed", f => f.player = target);
			Input.SetAxis("Mouse X", 2);
			Input.SetAxis("Mouse Y", -5);
			EngineHost.Frames(20);
			Assert.True(orbit.GetComponent<Rigidbody>().freezeRotation);
			// Pitch stops at 80 while yaw reaches 200 after 20 frames of the set mouse axes.
			Assert.Equal(80f, orbit.transform.eulerAngles.x, 2);
			Assert.Equal(200f, orbit.transform.eulerAngles.y, 2);
			// The orbit stays 10 units back from the target along its own forward.
			Near(target.position - orbit.transform.forward * 10, orbit.transform.position);
			// The fixed camera sits at the origin, so facing the target means looking along the
			// target's normalized position.
			Near(target.position.normalized, fixedCam.transform.forward);
		}

		[Fact]
		public void EnterExitCameraPromptsAndSendsActionOnE()
		{
			Make<RCCEnterExitCamera>("EnterExit");
			ActionReceiver door = Make<ActionReceiver>("Door", d => d.gameObject.AddComponent<BoxCollider>());
			// The door at 1.5 ahead is within reach; it is moved to 5, out of reach, later.
			door.transform.position = new Vector3(0, 0, 1.5f);
			var log = new StringWriter();
			TextWriter console = Console.Out;
			// The prompt is written to the console, so output is captured and restored in finally
			// for later tests.
			Console.SetOut(log);
			try
			{
				EngineHost.Frame();
				Assert.Contains("Press ''E'' key to Use", log.ToString());
				Input.SetKey(KeyCode.E, true);
				EngineHost.Frames(3);
				// Three frames with E held still give one action, so it acts once per press.
				Assert.Equal(1, door.Actions);
				Input.SetKey(KeyCode.E, false);
				door.transform.position = new Vector3(0, 0, 5);
				EngineHost.Frame();
				// Cleared so only output after the door moved away is checked.
				log.GetStringBuilder().Clear();
				Input.SetKey(KeyCode.E, true);
				EngineHost.Frames(2);
				Assert.DoesNotContain("Press", log.ToString());
				Assert.Equal(1, door.Actions);
			}
			finally { Console.SetOut(console); }
		}

		[Fact]
		public void ResetSceneReloadsTheLoadedLevelOnR()
		{
			int builds = 0;
			EngineHost.RegisterScene(Constants.GAME_LEVEL_1_SCENE_NUMBER, () => { builds++; new GameObject("Reset").AddComponent<RCCReset_Scene>(); });
			EngineHost.LoadScene(Constants.GAME_LEVEL_1_SCENE_NUMBER);
			Input.SetKey(KeyCode.R, true);
			EngineHost.Frames(2);
			// With R held for two frames nothing reloads yet; the reload comes on the frame R is
			// released.
			Assert.Equal(1, builds);
			Input.SetKey(KeyCode.R, false);
			EngineHost.Frame();
			Assert.Equal(2, builds);
			Assert.Equal(Constants.GAME_LEVEL_1_SCENE_NUMBER, Application.loadedLevel);
			Assert.Empty(EngineHost.Exceptions);
		}

		// A gate with a 4x2x4 trigger and a bar that swings from (0,0,0) to (0,0,80) in 1.5 s, open 2 s after the last leaves.
		static ParkingGate Gate(out Transform bar)
		{
			Transform b = null;
			ParkingGate gate = Make<ParkingGate>("Gate", g =>
			{
				BoxCollider box = g.gameObject.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = new Vector3(4, 2, 4);
				b = At("Bar", Vector3.zero, g.transform);
				Set(g, "parkingGate", b);
				Set(g, "openedRotation", new Vector3(0, 0, 80));
			});
			// Out parameters can't be used inside a lambda, so the bar goes through a local first.
			bar = b;
			return gate;
		}

		static Transform Player(float x)
		{
			Transform t = At("Truck", new Vector3(x, 0, 0));
			t.gameObject.tag = "Player";
			t.gameObject.AddComponent<BoxCollider>();
			// Unity raises trigger events only when one side has a Rigidbody; kinematic keeps the
			// truck where it is placed.
			t.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			return t;
		}

		[Fact]
		public void ParkingGateOpensForPlayerAndClosesAfterItLeaves()
		{
			Transform bar;
			ParkingGate gate = Gate(out bar);
			int opened = 0;
			gate.GatesOpenedEvent += () => opened++;
			Transform truck = Player(20);
			// At x 20 the truck is outside the 4-wide trigger, so the bar stays shut.
			EngineHost.Frame();
			Assert.Equal(0f, bar.localEulerAngles.z, 2);

			truck.position = Vector3.zero;
			EngineHost.Frames(45);
			Assert.Equal(40f, bar.localEulerAngles.z, 0);	// halfway through its 1.5 s swing
			// 45 + 46 frames pass the 1.5 s swing, so the bar is fully open.
			EngineHost.Frames(46);
			Assert.Equal(80f, bar.localEulerAngles.z, 2);
			Assert.Equal(1, opened);

			truck.position = new Vector3(20, 0, 0);
			// 115 frames is under the 2 s wait; the next 100 bring the total to about 3.6 s, past
			// the wait plus the 1.5 s close.
			EngineHost.Frames(115);
			Assert.Equal(80f, bar.localEulerAngles.z, 2);
			EngineHost.Frames(100);
			Assert.Equal(0f, bar.localEulerAngles.z, 2);
			// Still 1: the event counts openings, not frames spent open.
			Assert.Equal(1, opened);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ParkingGateTimerWaitsForLastPlayerAndTurnsBackMidSwing()
		{
			Transform bar;
			Gate(out bar);
			Transform first = Player(0), second = Player(20);
			EngineHost.Frames(100);
			second.position = Vector3.zero;
			// One frame lets the second truck's entry register before the first leaves.
			EngineHost.Frame();
			first.position = new Vector3(20, 0, 0);
			EngineHost.Frames(300);
			Assert.Equal(80f, bar.localEulerAngles.z, 2);	// one is still inside

			second.position = new Vector3(-20, 0, 0);
			// One second after the gate emptied, well inside the 2 s wait.
			EngineHost.Frames(60);
			first.position = Vector3.zero;			// back before the close: the pending close is cancelled
			EngineHost.Frames(200);
			Assert.Equal(80f, bar.localEulerAngles.z, 2);
			first.position = new Vector3(20, 0, 0);
			EngineHost.Frames(100);
			Assert.Equal(80f, bar.localEulerAngles.z, 2);	// a new 2 s wait started when it left again
			// 150 frames is 2.5 s: 0.5 s into the 1.5 s close, about a third of the way, near 53
			// degrees.
			EngineHost.Frames(50);
			float closing = bar.localEulerAngles.z;
			Assert.InRange(closing, 30f, 70f);
			first.position = Vector3.zero;			// back mid-swing: the bar turns back from where it is
			EngineHost.Frame();
			// One frame of swing is about 80 / 1.5 / 60, under a degree, so 2 degrees is enough
			// margin.
			Assert.InRange(bar.localEulerAngles.z, closing, closing + 2f);
			EngineHost.Frames(60);
			Assert.Equal(80f, bar.localEulerAngles.z, 2);
		}

		// The minimap as a game scene holds it: the mediator and Minimap on one object, an orthographic camera,
		// zoom buttons and one icon scaled at a tenth of the zoom. Limits 30..500, normal 250, steps of 50.
		static MinimapMediator MinimapScene(bool saveZoom, out Camera cam, out Transform icon)
		{
			Camera c = null;
			Transform i = null;
			MinimapMediator m = null;
			EngineHost.Build(() =>
			{
				c = new GameObject("MinimapCamera").AddComponent<Camera>();
				c.orthographic = true;
				var go = new GameObject("Minimap");
				go.AddComponent<Minimap>();
				m = go.AddComponent<MinimapMediator>();
				m.Camera = c;
				m.SaveCurrentZoom = saveZoom;
				m.ZoomInButton = new GameObject("ZoomIn").AddComponent<Button>();
				m.ZoomOutButton = new GameObject("ZoomOut").AddComponent<Button>();
				var iconObject = new GameObject("TruckIcon");
				iconObject.AddComponent<MinimapIcon>();
				// The icon's scale is the camera size times 0.1: size 250 gives 25.
				iconObject.AddComponent<MinimapIconMediator>().ZoomFactor = 0.1f;
				i = iconObject.transform;
			});
			// One frame runs before the caller reads the camera size and icon scale.
			EngineHost.Frame();
			cam = c;
			icon = i;
			return m;
		}

		[Fact]
		public void MinimapZoomButtonsScaleCameraAndIconsAndKeepTheZoom()
		{
			Camera cam;
			Transform icon;
			MinimapMediator minimap = MinimapScene(true, out cam, out icon);
			Assert.Equal(250f, cam.orthographicSize);
			Assert.Equal(25f, icon.localScale.x, 3);
			minimap.ZoomOutButton.Click();
			// One zoom out adds 50: 250 to 300, icon 30.
			Assert.Equal(300f, cam.orthographicSize);
			Assert.Equal(30f, icon.localScale.x, 3);
			minimap.ZoomInButton.Click();
			minimap.ZoomInButton.Click();
			Assert.Equal(200f, cam.orthographicSize);
			Assert.Equal(20f, icon.localScale.z, 3);
			minimap.GetComponent<Minimap>().ResetZoom();
			Assert.Equal(250f, cam.orthographicSize);
			Assert.Equal(25f, icon.localScale.x, 3);
			// ResetZoom also stores its value when zoom saving is on.
			Assert.Equal(250f, PlayerPrefs.GetFloat("CurrentZoomSave"));
			minimap.ZoomInButton.Click();

			EngineHost.Reset();
			// PlayerPrefs outlive EngineHost.Reset, so the last zoom, 200, is restored.
			MinimapScene(true, out cam, out icon);
			Assert.Equal(200f, cam.orthographicSize);
			Assert.Equal(20f, icon.localScale.y, 3);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void MiniMapCameraFollowsTheDrivenVehicleAndShowsItsIcon()
		{
			Play(prefab =>
			{
				Transform icon = At("TruckIcon", Vector3.zero, prefab.transform);
				icon.gameObject.AddComponent<MinimapIcon>();
				prefab.minimapIconMediator = icon.gameObject.AddComponent<MinimapIconMediator>();
				EngineHost.MakePrefab(prefab.gameObject);
			});
			g.Truck.transform.position = new Vector3(40, 3, -12);
			EngineHost.Frame();
			// x and z follow the truck while y stays at 50.
			Assert.Equal(new Vector3(40, 50, -12), g.Minimap.transform.position);
			Assert.True(g.TruckVariables.minimapIconMediator.gameObject.activeSelf);
		}

		[Theory]
		[InlineData(true, -1f, 6, 0, 500f)]		// zooming out stops at the maximum
		[InlineData(true, -1f, 0, 6, 30f)]		// zooming in stops at the minimum
		[InlineData(true, 900f, 0, 0, 500f)]	// a stored zoom out of range is clamped at start
		[InlineData(false, 100f, 0, 0, 250f)]	// not kept: the stored zoom is ignored
		public void MinimapZoomIsClamped(bool saveZoom, float stored, int zoomOuts, int zoomIns, float size)
		{
			// A stored value of -1 means nothing is written beforehand.
			if (stored >= 0) PlayerPrefs.SetFloat("CurrentZoomSave", stored);
			Camera cam;
			Transform icon;
			MinimapMediator minimap = MinimapScene(saveZoom, out cam, out icon);
			for (int i = 0; i < zoomOuts; i++) minimap.ZoomOutButton.Click();
			for (int i = 0; i < zoomIns; i++) minimap.ZoomInButton.Click();
			Assert.Equal(size, cam.orthographicSize);
			Assert.Equal(size / 10, icon.localScale.x, 3);
			// With saving on the final size is stored; with it off the earlier stored 100 is left
			// as it was.
			Assert.Equal(saveZoom ? size : stored, PlayerPrefs.GetFloat("CurrentZoomSave", -1f));
		}
	}
}
