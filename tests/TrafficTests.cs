/*
 * Builds small traffic worlds from waypoints, one-way bezier lines, pooled prefabs, a
 * TrafficManager and traffic light groups. Each test then runs engine frames and checks how cars,
 * pedestrians and trains spawn, move, stop and go back to the pool, and how road lights and a rail
 * crossing switch. The first Traffic call creates the WayPointManager and TrafficManager and keeps
 * them in fields, so a test calls Traffic before it adds waypoints to wpm or sets fields on tm.
 * Private fields are written with the base class's reflection Set and read with Get. Scene objects
 * come from Make, so each component starts up with its fields already in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Tests.Support;
using Traffic;
using UnityEngine;
using WelbeVel.Events;
using Xunit;

namespace Tests
{
	public class TrafficTests : GameTest
	{
		// ---- a small traffic world: waypoints and lines, pooled prefabs, the manager, lights ----
		WayPointManager wpm;
		/// <summary>
		/// Null until the first Traffic call, which also creates wpm; both then last for the rest
		/// of the test.
		/// </summary>
		TrafficManager tm;

		/// <summary>
		/// A waypoint on the ground at (x, 0, z). The train test sets trains on its rail waypoints
		/// and leaves it off on the road end.
		/// </summary>
		static WayPoint Wp(float x, float z, bool trains = false)
		{
			var w = new GameObject("WayPoint").AddComponent<WayPoint>();
			w.transform.position = new Vector3(x, 0f, z);
			w.AllowTrains = trains;
			return w;
		}

		/// <summary>A line from a to b through the bezier points; returns b.</summary>
		static WayPoint Line(WayPoint a, WayPoint b, params Vector3[] bezier)
		{
			// Only a gets the line in its Lines list, so a line runs from a to b only. Returning b
			// lets calls nest into a chain, as in Line(Line(a, b), c). The bezier points are loose
			// objects that hold only myPosition.
			var line = new WayPointManager.Line { Start = a, End = b };
			foreach (Vector3 p in bezier)
			{
				var point = new GameObject("Bezier").AddComponent<BezierPoint>();
				point.myPosition = p;
				line.bPoints.Add(point);
			}
			a.Lines.Add(line);
			return b;
		}

		/// <summary>
		/// The collider's z size sets the object's length, which the train test uses to space its
		/// carts. The rigidbody is kinematic, so physics forces do not move the body.
		/// </summary>
		static T Prefab<T>(string name, float speed, float length = 4f) where T : MoveableClass
		{
			var go = new GameObject(name);
			EngineHost.MakePrefab(go);
			go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, length);
			go.AddComponent<Rigidbody>().isKinematic = true;
			go.AddComponent<MeshRenderer>();
			return Set(Set(go.AddComponent<T>(), "movementSpeed", speed), "rotationSpeed", 10f);
		}

		/// <summary>Fills one traffic group of the manager (made on first use, as the game scene holds it).</summary>
		TrafficManager.TrafficGroup Traffic(string group, TrafficClass prefab, int min, int max, float every = 5f, Transform player = null)
		{
			// The managers are made only on the first call, so the player is used only then and
			// ignored on later calls.
			if (tm == null)
			{
				wpm = Make<WayPointManager>("WayPoints");
				tm = Make<TrafficManager>("Traffic", t => Set(Set(t, "theWayPointManager", wpm), "playerCar", player));
			}
			// group names a private group field of the manager, such as carTraffic,
			// pedestrianTraffic or trainTraffic. The group gets only the given prefab, then its
			// min, max and spawn interval.
			var g = Set((TrafficManager.TrafficGroup)Get(tm, group), "prefabs", new[] { prefab });
			g.MinAmount = min;
			g.MaxAmount = max;
			g.TimeTillNextSpawns = every;
			return g;
		}

		/// <summary>
		/// A tagged collider body parked at z -500, well away from these worlds, until a test moves
		/// it onto something. The accident test makes it non-kinematic.
		/// </summary>
		static Transform Body(string tag, bool kinematic = true)
		{
			var go = new GameObject(tag) { tag = tag };
			go.transform.position = new Vector3(0f, 0f, -500f);
			go.AddComponent<BoxCollider>();
			go.AddComponent<Rigidbody>().isKinematic = kinematic;
			return go.transform;
		}

		/// <summary>
		/// The tests read a lamp as lit when this renderer is enabled.
		/// </summary>
		static MeshRenderer Lamp() { return new GameObject("Lamp").AddComponent<MeshRenderer>(); }

		/// <summary>A road light whose trigger spans z-1..z+1 and whose border is at z+2.</summary>
		static RoadTrafficLight RoadLight(float x, float z)
		{
			// The 2-deep box along z gives the trigger its z-1..z+1 span.
			return Make<RoadTrafficLight>("Light", l =>
			{
				l.transform.position = new Vector3(x, 0f, z);
				var box = l.gameObject.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = new Vector3(6f, 6f, 2f);
				Transform border = new GameObject("Border").transform;
				border.position = new Vector3(x, 0f, z + 2f);
				Set(Set(Set(l, "greenLights", new[] { Lamp() }), "redLights", new[] { Lamp() }), "border", border);
			});
		}

		/// <summary>
		/// True only when the first green lamp and the first red lamp match the asked state, one
		/// lit and the other dark. A light that shows both or neither fails.
		/// </summary>
		static bool Shows(RoadTrafficLight l, bool green)
		{
			return ((MeshRenderer[])Get(l, "greenLights"))[0].enabled == green && ((MeshRenderer[])Get(l, "redLights"))[0].enabled == !green;
		}

		static TrafficLightGroup Group(TrafficLight light)
		{
			return Make<TrafficLightGroup>("Group", g => Set(g, "theTrafficLightsOfThisGroup", new[] { light }));
		}

		/// <summary>
		/// Each group lists every other given group in cancelsOutTheseTrafficGroups. The light
		/// tests then expect only one of them to be passable at a time.
		/// </summary>
		static void Conflict(params TrafficLightGroup[] groups)
		{
			foreach (TrafficLightGroup g in groups)
				Set(g, "cancelsOutTheseTrafficGroups", groups.Where(o => o != g).ToArray());
		}

		static TrafficLightHandler Handler(float switchTime, params TrafficLightGroup[] groups)
		{
			return Make<TrafficLightHandler>("Lights", h => Set(Set(h, "allTrafficGroups", groups), "timeTillTrafficLightsAreSwitched", switchTime));
		}

		// ---- job 16: traffic ----

		[Fact]
		public void TrafficSpawnsPooledCarsAndPedestriansMovesThemAndRespawnsThem()
		{
			// With the player at the origin, a at z 30 lies in the spawn band, and the car is
			// expected to go once it passes z 100 on the stretch from z 90 to z 200. The walker's
			// line runs only from (-30, 0) to z -3.
			Transform player = new GameObject("Player").transform;
			WayPoint a = Wp(0f, 30f), p = Wp(-30f, 0f);
			Line(Line(a, Wp(0f, 90f), new Vector3(10f, 0f, 60f)), Wp(0f, 200f));
			Line(p, Wp(-30f, -3f));
			// Cars: minimum 0, maximum 1, speed 30, one more every 0.5 s. Walkers: exactly one,
			// speed 2.
			var cars = Traffic("carTraffic", Prefab<TrafficCar>("Car", 30f), 0, 1, 0.5f, player);
			var walkers = Traffic("pedestrianTraffic", Prefab<Pedestrian>("Walker", 2f), 1, 1, 5f, player);
			wpm.TrafficCarWayPointList.Add(a);
			wpm.PedestriansWayPointList.Add(p);

			// After one frame the walker group, with minimum 1, already has its walker at the
			// waypoint, while the car group, with minimum 0, has none.
			EngineHost.Frame();
			Assert.Equal(0, cars.AmountOfTrafficInGame);
			TrafficClass walker = Assert.Single(walkers.TrafficInGame);
			Assert.Equal(p.transform.position, walker.transform.position);
			Assert.Same(PrefabPoolManager.Instance.transform, walker.transform.parent);
			// A frame here is 1/60 s, as the pedestrian pace check shows, so 40 frames is about
			// 0.67 s.
			Assert.True(EngineHost.RunUntil(() => cars.AmountOfTrafficInGame == 1, 40));	// one more car every 0.5 s
			TrafficClass car = cars.TrafficInGame[0];
			Assert.Equal(a.transform.position, car.transform.position);

			// The loop records the car's widest x on the bend. It also notes when the walker
			// passes z -2.9 near its line's end and when it is back at z 0, its waypoint. The loop
			// stops once the car is deactivated.
			float maxX = 0f;
			bool walkerAtEnd = false, walkerBack = false;
			Assert.True(EngineHost.RunUntil(() =>
			{
				maxX = Mathf.Max(maxX, car.transform.position.x);
				walkerAtEnd |= walker.transform.position.z < -2.9f;
				walkerBack |= walkerAtEnd && walker.transform.position.z == 0f;
				return !car.gameObject.activeSelf;
			}, 300));
			Assert.InRange(maxX, 9.9f, 10.01f);	// round the bezier point
			Assert.InRange(car.transform.position.z, 100f, 101f);	// removed once farther than 100
			Assert.Equal(0, cars.AmountOfTrafficInGame);
			Assert.True(walkerBack);	// its line ended: back to the pool, out again at its waypoint
			// Same objects again: the pool reuses the walker and, below, the car instead of making
			// new ones.
			Assert.Same(walker, walkers.TrafficInGame[0]);
			Assert.True(EngineHost.RunUntil(() => cars.AmountOfTrafficInGame == 1, 40));
			Assert.Same(car, cars.TrafficInGame[0]);
			Assert.Equal(a.transform.position, car.transform.position);
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>
		/// The minimum is 2 but there is one waypoint, so at most one car can appear. distance
		/// places that waypoint along z from the player at the origin.
		/// </summary>
		[Theory]
		[InlineData(10f, 0)]	// nearer than the spawn distance (20)
		[InlineData(50f, 1)]	// in range; a second car may not take the same waypoint
		[InlineData(150f, 0)]	// farther than the removal distance (100)
		public void CarsSpawnBetweenTheMinAndMaxDistanceOnePerWaypoint(float distance, int spawned)
		{
			WayPoint w = Wp(0f, distance);
			Line(w, Wp(0f, distance + 1f));
			var cars = Traffic("carTraffic", Prefab<TrafficCar>("Car", 0f), 2, 2, 5f, new GameObject("Player").transform);
			wpm.TrafficCarWayPointList.Add(w);
			EngineHost.Frame();
			Assert.Equal(spawned, cars.AmountOfTrafficInGame);
		}

		[Fact]
		public void FreshCarKeepsOffFootpaths()
		{
			// The only line out of w runs sideways to x -5 with AllowCars false. After 30 frames
			// the one spawned car must still be at x 0, so it did not take that line.
			WayPoint w = Wp(0f, 50f);
			Line(w, Wp(-5f, 50f)).AllowCars = false;	// a footpath, and no road
			var cars = Traffic("carTraffic", Prefab<TrafficCar>("Car", 2f), 1, 1, 5f, new GameObject("Player").transform);
			wpm.TrafficCarWayPointList.Add(w);
			EngineHost.Frames(30);
			Assert.Equal(0f, Assert.Single(cars.TrafficInGame).transform.position.x);
		}

		[Fact]
		public void CarSlowsToAStopAtARedLightBorderAndDrivesOnAtGreen()
		{
			WayPoint a = Wp(0f, 30f);
			Line(a, Wp(0f, 200f));
			// One car at speed 20 leaves z 30 toward a light at z 60, whose trigger spans 59..61
			// and whose border is at 62.
			var cars = Traffic("carTraffic", Prefab<TrafficCar>("Car", 20f), 1, 1);
			wpm.TrafficCarWayPointList.Add(a);
			RoadTrafficLight light = RoadLight(0f, 60f);
			TrafficLightGroup group = Group(light);
			// A 100 s switch time is far longer than the test runs, and the forced state makes the
			// group red before the car arrives.
			TrafficLightHandler lights = Handler(100f, group);
			lights.ForceLightsNotPassable(group);
			EngineHost.Frame();
			Transform car = cars.TrafficInGame[0].transform;

			float z = 0f;
			// The loop stops when z is unchanged between two frames. Worked: the car's front is 2
			// ahead of its centre, so it meets the trigger at 59 with its centre at 57; braking
			// from 20 at 40 per second takes 0.5 s and covers 20 × 0.5 / 2 = 5, which ends at 62.
			Assert.True(EngineHost.RunUntil(() => { bool still = car.position.z == z; z = car.position.z; return still; }, 600));
			Assert.InRange(z, 61.5f, 62.5f);	// entered at 57 at 20 a second, braked (40 per second) down to the border
			EngineHost.Frames(60);
			Assert.Equal(z, car.position.z);
			lights.ForceLightsPassable(group);
			EngineHost.Frames(60);
			Assert.True(car.position.z > z + 3f);
		}

		[Fact]
		public void CarStopsAndHonksForAnObstacleAheadAndGoesOnWhenItIsGone()
		{
			WayPoint a = Wp(0f, 30f);
			Line(a, Wp(0f, 200f));
			AudioClip horn = AudioClip.Create("Horn", 100, 1, 100, false);
			// A horn chance of 1 makes the honk certain, so the played-clips check can expect
			// exactly one horn.
			TrafficCar prefab = Set(Set(Prefab<TrafficCar>("Car", 10f), "hornSound", horn), "chanceOfHornSound", 1f);
			var cars = Traffic("carTraffic", prefab, 1, 1);
			wpm.TrafficCarWayPointList.Add(a);
			// Only colliders on layer 8 count for the look-ahead, and the block is put on that
			// layer with its near face at z 44.5.
			tm.layerMask = 1 << 8;
			var block = new GameObject("Block") { layer = 8 };
			block.transform.position = new Vector3(0f, 0f, 45f);
			block.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
			EngineHost.Frame();
			Transform car = cars.TrafficInGame[0].transform;

			// it looks ahead once a second, as far as its speed: at 1 s it sees the block 5 ahead
			Assert.True(EngineHost.RunUntil(() => car.GetComponent<AudioSource>() != null, 70));
			// The test waits for an AudioSource to appear on the car as its sign of the honk;
			// PlayedClips must then hold the horn alone.
			Assert.Equal(new[] { horn }, car.GetComponent<AudioSource>().PlayedClips);
			float z = car.position.z;
			EngineHost.Frames(30);
			Assert.Equal(z, car.position.z);
			// With the block hidden, a later look-ahead finds nothing, so the car must move off
			// within 70 frames.
			block.SetActive(false);
			EngineHost.Frames(70);
			Assert.True(car.position.z > z + 3f);
		}

		[Theory]
		[InlineData("Truck", 1)]
		[InlineData("Untagged", 0)]
		public void CarHitWhileMovingRaisesOneTrafficAccidentAndStops(string hitBy, int accidents)
		{
			WayPoint a = Wp(0f, 30f);
			Line(a, Wp(0f, 200f));
			var cars = Traffic("carTraffic", Prefab<TrafficCar>("Car", 10f), 1, 1);
			wpm.TrafficCarWayPointList.Add(a);
			int raised = 0;
			// The listener goes on the event system that GameTest made fresh for this test.
			EventSystem.Instance.AddListener<CausedTrafficAccident>(e => raised++);
			// A non-kinematic body with the tag hitBy, put on the car so that physics reports a
			// contact; the rows expect an accident only for the Truck tag.
			Transform other = Body(hitBy, false);
			EngineHost.Frames(2);
			Transform car = cars.TrafficInGame[0].transform;
			other.position = car.position;
			EngineHost.Frame();
			// z is taken after the first hit. With an accident the car must stay at z; after an
			// untagged hit it keeps driving.
			float z = car.position.z;
			other.position = new Vector3(0f, 0f, -500f);
			EngineHost.Frame();
			other.position = car.position;	// hit again: a stopped car raises nothing
			EngineHost.Frames(30);
			Assert.Equal(accidents, raised);
			Assert.Equal(accidents == 0, car.position.z > z);
		}

		[Fact]
		public void RemoveTrafficTriggerTakesCarsAway()
		{
			WayPoint a = Wp(0f, 30f);
			Line(a, Wp(0f, 200f));
			// A new car is allowed every 0.02 s at speed 30 from z 30, and the remover has a
			// default 1-unit box centred at z 60.
			var cars = Traffic("carTraffic", Prefab<TrafficCar>("Car", 30f), 0, 1, 0.02f);
			wpm.TrafficCarWayPointList.Add(a);
			Make<BoxCollider>("Remover", c =>
			{
				c.isTrigger = true;
				c.transform.position = new Vector3(0f, 0f, 60f);
				c.gameObject.AddComponent<RemoveTraffic>();
			});
			Assert.True(EngineHost.RunUntil(() => cars.AmountOfTrafficInGame == 1, 5));
			TrafficClass car = cars.TrafficInGame[0];
			Assert.True(EngineHost.RunUntil(() => !car.gameObject.activeSelf, 120));
			Assert.Equal(0, cars.AmountOfTrafficInGame);
			// The car moves 0.5 a frame. Its front, 2 ahead of its centre, meets the box face at
			// 59.5 with its centre near 57.5, which lies inside the asserted range.
			Assert.InRange(car.transform.position.z, 57f, 60f);
		}

		[Theory]
		[InlineData(10f, "walk", 1f)]
		[InlineData(3f, "walkPanic", 1f)]
		[InlineData(1f, "runPanic", 2f)]
		public void PedestrianWalksWalksInPanicOrRunsNearThePlayer(float distance, string clip, float pace)
		{
			// The player stands at x distance, beside the walker's waypoint at the origin. Each
			// row gives the clip expected at that distance and the multiple of the prefab's speed
			// of 1.
			WayPoint p = Wp(0f, 0f);
			Line(p, Wp(0f, 100f));
			Pedestrian prefab = Prefab<Pedestrian>("Walker", 1f);
			foreach (string name in new[] { "idle", "walk", "walkPanic", "runPanic" })
				Set(prefab, name + "Animations", new[] { new AnimationClip { name = name, length = 5f } });
			Transform player = new GameObject("Player").transform;
			player.position = new Vector3(distance, 0f, 0f);
			// A minimum spawn distance of 0 keeps the player, as close as 1, from blocking the
			// spawn.
			var walkers = Set(Traffic("pedestrianTraffic", prefab, 1, 1, 5f, player), "minDistanceToSpawn", 0);
			wpm.PedestriansWayPointList.Add(p);
			EngineHost.Frames(2);
			Transform walker = walkers.TrafficInGame[0].transform;
			Assert.Equal(clip, walker.GetComponent<Animation>().clip.name);
			float z = walker.position.z;
			EngineHost.Frame();
			// One 1/60 s frame moves the walker pace/60 along z: about 0.0167 when walking and
			// 0.0333 when running, checked to 4 decimals.
			Assert.Equal(pace / 60f, walker.position.z - z, 4);
		}

		// ---- job 17: traffic lights ----

		[Fact]
		public void LightsStartWithoutConflictSwitchOnACarsRequestAndReportThePlayerPassing()
		{
			// Two lights 50 apart, each alone in a group, with the two groups cancelling each
			// other and a 1 s switch time.
			RoadTrafficLight l1 = RoadLight(0f, 0f), l2 = RoadLight(50f, 0f);
			TrafficLightGroup g1 = Group(l1), g2 = Group(l2);
			Conflict(g1, g2);
			Handler(1f, g1, g2);
			// Right after start, one group is green and the other red, in either order.
			Assert.NotEqual(g1.Passable, g2.Passable);
			RoadTrafficLight green = g1.Passable ? l1 : l2, red = g1.Passable ? l2 : l1;
			Assert.True(Shows(green, true) && Shows(red, false));

			// A Car-tagged body placed inside the red light's trigger must turn it green within 90
			// frames, 1.5 s.
			Body("Car").position = red.transform.position;	// a car at the red light asks for green
			Assert.True(EngineHost.RunUntil(() => red.Passable, 90));
			Assert.True(Shows(red, true) && Shows(green, false));

			var passed = new List<GameEvent>();
			EventSystem.Instance.AddListener<ThroughGreenLightEvent>(e => passed.Add(e));
			EventSystem.Instance.AddListener<ThroughRedLightEvent>(e => passed.Add(e));
			Transform player = Body("Player");
			// The player passes each light by going into its trigger and then 10 to the side, one
			// frame each. Passing the light that is now green, then the one now red, must raise a
			// green event followed by a red event.
			foreach (RoadTrafficLight l in new[] { red, green })	// the first is green now, the second red
			{
				player.position = l.transform.position;
				EngineHost.Frame();
				player.position = l.transform.position + Vector3.left * 10f;
				EngineHost.Frame();
			}
			Assert.Collection(passed, e => Assert.IsType<ThroughGreenLightEvent>(e), e => Assert.IsType<ThroughRedLightEvent>(e));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ConflictingRequestsAreGrantedInTurnOneSwitchTimeApart()
		{
			// Three lights 50 apart, every group conflicting with the others, and a 1 s switch
			// time; one group starts green.
			TrafficLightGroup[] groups = new[] { 0f, 50f, 100f }.Select(x => Group(RoadLight(x, 0f))).ToArray();
			Conflict(groups);
			Handler(1f, groups);
			Assert.Single(groups, g => g.Passable);
			TrafficLightGroup[] red = groups.Where(g => !g.Passable).ToArray();
			// Cars arrive at the red groups one frame apart, so red[0] asks first and must be
			// granted first.
			foreach (TrafficLightGroup g in red)
			{
				Body("Car").position = g.TheTrafficLightsOfThisGroup[0].transform.position;
				EngineHost.Frame();
			}
			Assert.True(EngineHost.RunUntil(() => red[0].Passable, 90));
			// The first grant lands about one switch time after the start, allowing for frame
			// steps; the second comes one more switch time later.
			float first = Time.time;
			Assert.InRange(first, 0.98f, 1.04f);
			Assert.Single(groups, g => g.Passable);
			Assert.True(EngineHost.RunUntil(() => red[1].Passable, 90));	// kept in the queue, no new request
			Assert.InRange(Time.time - first, 0.98f, 1.04f);
			Assert.Single(groups, g => g.Passable);
		}

		// ---- job 18: trains and crossings ----

		[Fact]
		public void TrainComesOnItsLineAndTheCrossingClosesBlinksAndReopens()
		{
			MeshRenderer[] lamps = { Lamp(), Lamp() };
			TrainTrafficLight signal = Make<TrainTrafficLight>("Signal", s =>
			{
				// The step type is nested and non-public, so the array is made with
				// Array.CreateInstance and each step with Activator.CreateInstance(step, true).
				// Each step holds one of the two lamps.
				Type step = typeof(TrainTrafficLight).GetNestedType("TrafficLightGroup", BindingFlags.NonPublic);
				Array steps = Array.CreateInstance(step, 2);
				for (int i = 0; i < 2; i++)
					steps.SetValue(Set(Activator.CreateInstance(step, true), "lights", new[] { lamps[i] }), i);
				Set(s, "lightGroups", steps);
			});
			TrafficLightGroup signals = Group(signal);
			TrafficLightHandler handler = Handler(3f, signals);
			// bar is the gate arm; the asserts read z 90 as open and 0 as closed.
			Transform bar = new GameObject("Bar").transform;
			// made before the crossing, so the gate's Start reports it open before the crossing's Start runs
			BaseParkingGate gate = Make<BaseParkingGate>("Gate", g =>
			{
				Set(Set(Set(g, "parkingGate", bar), "openedRotation", new Vector3(0f, 0f, 90f)), "currentlyOpened", true);
				g.timeInSecondsToRotate = 0.5f;
			});
			// The crossing's trigger spans z 58..62 on x 0. It holds the train signal group and
			// the gate, and it waits 0.5 s before closing and before opening.
			Make<TrainStopHandler>("Crossing", c =>
			{
				c.transform.position = new Vector3(0f, 0f, 60f);
				var box = c.gameObject.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = new Vector3(10f, 10f, 4f);
				Set(Set(c, "theTrafficLightHandler", handler), "trainLights", signals);
				Set(Set(Set(c, "allParkingGates", new[] { gate }), "timeBeforeGatesClose", 0.5f), "timeBeforeGatesOpen", 0.5f);
			});
			// w0 has two lines: a road to (40, 30) whose end does not allow trains, and the rail
			// north through the crossing to z 140. The carts must stay on x 0.
			WayPoint w0 = Wp(0f, 30f, true);
			Line(w0, Wp(40f, 30f));	// a road: no line for trains
			Line(Line(w0, Wp(0f, 100f, true)), Wp(0f, 140f, true));
			// Engine 10 long, carts 6 long, both at speed 20; the assert below expects two carts.
			TrafficTrain train = Prefab<TrafficTrain>("Train", 20f, 10f);
			Set(Set(Set(train, "typeOfCartsForThisTrain", new[] { Prefab<TrafficTrainCart>("Cart", 20f, 6f) }), "minAmountOfCarts", 2), "maxAmountOfCarts", 3);
			Traffic("trainTraffic", train, 1, 1);
			wpm.TrainWayPointList.Add(w0);

			EngineHost.Frame();
			// The numbers fit an engine centred on w0 at z 30: the first cart is at 30 - 5 - 3 =
			// 22, and the next is 6 further back at 16.
			TrafficTrainCart[] carts = UnityEngine.Object.FindObjectsOfType<TrafficTrainCart>().OrderByDescending(c => c.transform.position.z).ToArray();
			Assert.Equal(new[] { 22f, 16f }, carts.Select(c => c.transform.position.z));	// in a row behind the engine (10 long)
			Assert.All(carts, c => Assert.False(c.GetComponent<MeshRenderer>().enabled || c.GetComponent<Collider>().enabled));
			Assert.Equal(90f, bar.localEulerAngles.z, 2);
			// 126 frames is 2.1 s, just past the delay.
			EngineHost.Frames(126);	// 2 s delay, then on its way: no cart has reached its line yet
			Assert.All(carts, c => Assert.False(c.GetComponent<MeshRenderer>().enabled || c.GetComponent<Collider>().enabled));

			Assert.True(EngineHost.RunUntil(() => !signal.Passable, 600));	// a cart entered the crossing
			Assert.All(carts, c => Assert.Equal(0f, c.transform.position.x));
			// At the moment of closing, the northmost cart is shown and the first lamp step is
			// lit. 31 frames, just over 0.5 s, later the steps have swapped.
			Assert.True(carts[0].GetComponent<MeshRenderer>().enabled && lamps[0].enabled && !lamps[1].enabled);
			EngineHost.Frames(31);
			Assert.True(lamps[1].enabled && !lamps[0].enabled);	// blinking
			// 62 frames in all, about 1.03 s, covers the 0.5 s wait plus the 0.5 s turn.
			EngineHost.Frames(31);
			Assert.Equal(0f, bar.localEulerAngles.z, 2);	// closed 0.5 s later, in 0.5 s
			Assert.True(EngineHost.RunUntil(() => signal.Passable, 600));
			Assert.All(carts, c => Assert.True(c.transform.position.z > 80f));	// left, then 1 s to open
			Assert.Equal(90f, bar.localEulerAngles.z, 2);
			Assert.False(lamps[0].enabled || lamps[1].enabled);
			// Destroyed carts compare equal to null, as Unity objects do.
			Assert.True(EngineHost.RunUntil(() => carts.All(c => c == null), 600));	// a cart goes at the end of its line
			// A second train comes from the same group. 15 frames is 0.25 s, inside the 0.5 s
			// wait, so the bar must still be open at 90.
			Assert.True(EngineHost.RunUntil(() => !signal.Passable, 900));	// the next train: the gates wait their 0.5 s again
			EngineHost.Frames(15);
			Assert.Equal(90f, bar.localEulerAngles.z, 2);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
