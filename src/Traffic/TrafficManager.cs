/*
 * Keeps three traffic groups (cars, pedestrians, trains) populated around the player's car. On
 * each unpaused frame, every group is walked backwards. Objects too far away or deactivated go
 * back to the prefab pool, and the rest get TrafficUpdate. New traffic is then spawned at once up
 * to the group's minimum, and further up to its maximum one at a time per spawn interval. Spawn
 * points are random waypoints of the group's kind inside its distance band from the player.
 */
using UnityEngine;
using System.Collections.Generic;
using WelbeVel.Events;

namespace Traffic
{
	/// <summary>
	/// Spawns and removes car, pedestrian and train traffic around the player each frame; nothing
	/// is done while the game is paused.
	/// </summary>
	public class TrafficManager : MonoBehaviour
	{
		public LayerMask layerMask;

		[SerializeField]
		private Transform playerCar;
		public Transform PlayerCar
		{
			set
			{
				playerCar = value;
			}
		}

		[SerializeField]
		private WayPointManager theWayPointManager;

		public static TrafficManager Instance { get; private set; }
		/// <summary>
		/// The last TrafficManager to run Awake is the one Instance refers to.
		/// </summary>
		private void Awake()
		{
			Instance = this;
		}

		[SerializeField]
		private TrafficGroup carTraffic;
		[SerializeField]
		private TrafficGroup pedestrianTraffic;
		[SerializeField]
		private TrafficGroup trainTraffic;

		private void OnEnable()
		{
			EventSystem.Instance.AddListener<RestartEvent>(HandleRestartEvent);
		}

		private void OnDisable()
		{
			EventSystem.Instance.RemoveListener<RestartEvent>(HandleRestartEvent);
		}

		private void HandleRestartEvent(RestartEvent e)
		{
			// Each group's list and count are reset to empty; the spawn countdown and the min and
			// max amounts are kept.
			Singleton<PrefabPoolManager>.Instance.SetAllPrefabsInactive();
			carTraffic.ReInitialize();
			pedestrianTraffic.ReInitialize();
			trainTraffic.ReInitialize();
		}

		private void Start()
		{
			// Car traffic uses TypeOfTraffic.None, which shares the value 0 with Cars, so
			// RandomizeLocation's None case gives it the car waypoints.
			carTraffic.Initialize(TrafficGroup.TypeOfTraffic.None);
			pedestrianTraffic.Initialize(TrafficGroup.TypeOfTraffic.Pedestrian);
			trainTraffic.Initialize(TrafficGroup.TypeOfTraffic.Train);
		}

		private void Update()
		{
			if (Singleton<GameManager>.Instance.Pause)
			{
				return;
			}

			UpdateTrafficGroup(carTraffic);

			UpdateTrafficGroup(pedestrianTraffic);

			UpdateTrafficGroup(trainTraffic);
		}

		private void UpdateTrafficGroup(TrafficGroup theTraffic)
		{
			if (theTraffic.PrefabsLength > 0)
			{
				// Goes backwards because RemoveTraffic deletes from TrafficInGame during the loop;
				// from the end, a removal only shifts entries already visited.
				for (int i = theTraffic.AmountOfTrafficInGame - 1; i >= 0; i--)
				{
					TrafficClass traffic = theTraffic.TrafficInGame[i];

					if (!CheckIfTrafficMustBeRemoved(theTraffic, traffic))
					{
						traffic.TrafficUpdate();
                    }
					else
					{
						RemoveTraffic(traffic, theTraffic);
					}
				}

				SpawnNewTraffic(theTraffic);
			}
		}

		//Remove traffic that is inactive or too far away from us.
		private bool CheckIfTrafficMustBeRemoved(TrafficGroup trafficGroup, TrafficClass traffic)
		{
			// With no player car, the distance rule is skipped and only a deactivated GameObject
			// leads to removal. With the default MaxDistanceToPlayer of 100, an object 101 units
			// away is removed.
			if (playerCar != null && Vector3.Distance(traffic.transform.position, playerCar.position) > trafficGroup.MaxDistanceToPlayer)
			{
				return true;
			}
			if (!traffic.gameObject.activeSelf)
			{
				return true;
			}

			return false;
		}

		public void RemoveTraffic(TrafficClass traffic, TrafficGroup theTrafficHolder = null)
		{
			// Called without a group, the object is looked up in the car, pedestrian and train
			// lists, in that order. It is taken from the first list that holds it, and the pool
			// removal below runs either way.
			if (theTrafficHolder == null)
			{
				if (carTraffic.TrafficInGame.Contains(traffic))
				{
					carTraffic.RemoveTraffic(traffic);
				}
				else if (pedestrianTraffic.TrafficInGame.Contains(traffic))
				{
                    pedestrianTraffic.RemoveTraffic(traffic);
				}
				else if (trainTraffic.TrafficInGame.Contains(traffic))
				{
                    trainTraffic.RemoveTraffic(traffic);
				}
			}
			else
			{
				theTrafficHolder.RemoveTraffic(traffic);
			}
			Singleton<PrefabPoolManager>.Instance.RemoveTraffic(traffic);
		}

		private void SpawnNewTraffic(TrafficGroup theTraffic)
		{
			// Example: MinAmount 10 with 7 in game tries three spawns this frame. The first failed
			// spawn point search ends the fill, and the rest waits for a later frame.
			if (theTraffic.PrefabsLength > 0)
			{
				//Spawn up till MinTraffic
				for (int i = theTraffic.AmountOfTrafficInGame; i < theTraffic.MinAmount; i++)
				{
					if (!MakeTraffic(theTraffic))
					{
						break;
					}
				}

				//If it is high than min traffic, then we spawn once every X seconds
				if (theTraffic.AmountOfTrafficInGame < theTraffic.MaxAmount && theTraffic.TimeTillNextSpawns > 0f)
				{
					// The countdown only runs while the group is under MaxAmount. When it reaches
					// zero, one spawn is tried and the timer goes back to the base interval, e.g.
					// 5 seconds, whether or not the spawn succeeded. An interval of 0 or less
					// fails the > 0 check and turns timed spawning off.
					theTraffic.TimeTillNextSpawns -= Time.deltaTime;
					if (theTraffic.TimeTillNextSpawns <= 0f)
					{
						MakeTraffic(theTraffic);
						theTraffic.TimeTillNextSpawns = theTraffic.BaseTimeTillNextSpawns;
					}
				}
			}
		}

		private bool MakeTraffic(TrafficGroup theTraffic)
		{
			WayPoint theSpawnPoint = RandomizeLocation(theTraffic);
			if (theSpawnPoint != null)
			{
				// Picks a random prefab; the pool supplies the instance, which is initialized on
				// the spawn point and added to the group.
				TrafficClass traffic = theTraffic.Prefabs[Random.Range(0, theTraffic.PrefabsLength)];
				traffic = Singleton<PrefabPoolManager>.Instance.MakeTraffic(traffic) as TrafficClass;
                traffic.Initialize(theSpawnPoint, playerCar, this);
				theTraffic.AddTraffic(traffic);

				return true;
			}

			return false;
		}

		/// <summary>
		/// Picks a random location at a distance between MinDistanceToSpawn and MaxDistanceToPlayer
		/// from the current player position.
		/// </summary>
		/// <returns>WayPoint if it can pick a random location, returns null if it cannot find a reachable point</returns>
		private WayPoint RandomizeLocation(TrafficGroup theTraffic)
		{
			WayPoint targetWayPoint = null;
			List<WayPoint> wayPoints;
			switch (theTraffic.TheTypeOfTraffic)
			{
				case TrafficGroup.TypeOfTraffic.None:
					{
						wayPoints = theWayPointManager.TrafficCarWayPointList;
						break;
					}
				case TrafficGroup.TypeOfTraffic.Pedestrian:
					{
						wayPoints = theWayPointManager.PedestriansWayPointList;
						break;
					}
				case TrafficGroup.TypeOfTraffic.Train:
					{
						wayPoints = theWayPointManager.TrainWayPointList;
						break;
					}
				default:
					{
						return null;
					}
			}
			int allWayPointsLength = wayPoints.Count;

			if (allWayPointsLength == 0)
			{
				return null;
			}

			//Try to find a waypoint 20 times
			for (int i = 0; i < 20; i++)
			{
				// Makes up to 20 random draws. A draw outside the band from MinDistanceToSpawn to
				// MaxDistanceToPlayer (20 to 100 by default) is retried, and the first draw inside
				// it ends the search. Without a player car, the first draw is taken.
				targetWayPoint = wayPoints[UnityEngine.Random.Range(0, allWayPointsLength)];

				if (playerCar != null && targetWayPoint != null)
				{
					float distanceFromPlayer = Vector3.Distance(targetWayPoint.transform.position, playerCar.position);
					if (distanceFromPlayer < theTraffic.MinDistanceToSpawn || distanceFromPlayer > theTraffic.MaxDistanceToPlayer)
					{
						targetWayPoint = null;
						continue;
					}
				}

				//Check if there is already traffic at this very same line.
				//If so: no WayPoint is returned.
				foreach (TrafficClass traffic in theTraffic.TrafficInGame)
				{
					// If any object of the group starts or ends at the drawn waypoint, the result
					// becomes null, and the break below returns that instead of drawing again.
					if (traffic != null)
					{
						if (traffic.StartWayPoint == targetWayPoint || traffic.TargetWayPoint == targetWayPoint)
						{
							targetWayPoint = null;
						}
					}
				}

				break;
			}

			return targetWayPoint;
		}

		[System.Serializable]
		public class TrafficGroup
		{
			private TypeOfTraffic theTypeOfTraffic;
			[SerializeField]
			private TrafficClass[] prefabs;
			private int prefabsLength;
			private float baseTimeTillNextSpawns;

			public int MinAmount = 10;
			public int MaxAmount = 20;
			private int amountOfTrafficInGame;
			public float TimeTillNextSpawns = 5f;

			private List<TrafficClass> trafficInGame = new List<TrafficClass>();

			[SerializeField]
			private int minDistanceToSpawn = 20;
			[SerializeField]
			private int maxDistanceToPlayer = 100;

			public TypeOfTraffic TheTypeOfTraffic { get { return theTypeOfTraffic; } }
			public TrafficClass[] Prefabs { get { return prefabs; } }
			public int PrefabsLength { get { return prefabsLength; } }
			public float BaseTimeTillNextSpawns { get { return baseTimeTillNextSpawns; } }
			public List<TrafficClass> TrafficInGame { get { return trafficInGame; } }
			public int AmountOfTrafficInGame { get { return amountOfTrafficInGame; } }
			public int MinDistanceToSpawn { get { return minDistanceToSpawn; } }
			public int MaxDistanceToPlayer { get { return maxDistanceToPlayer; } }

			public void AddTraffic(TrafficClass _theTrafficClass)
			{
				// The count is kept alongside the list and changes together with it here, in
				// RemoveTraffic and in ReInitialize.
				trafficInGame.Add(_theTrafficClass);
				amountOfTrafficInGame++;
			}

			public void RemoveTraffic(TrafficClass _theTrafficClass)
			{
				trafficInGame.Remove(_theTrafficClass);
				amountOfTrafficInGame--;
			}

			public void Initialize(TypeOfTraffic _theTypeOfTraffic)
			{
				// Caches the prefab count and keeps the Inspector spawn interval as the value the
				// timer is reset to. A minimum distance above the maximum is logged but not
				// corrected.
				prefabsLength = prefabs.Length;
				baseTimeTillNextSpawns = TimeTillNextSpawns;

				theTypeOfTraffic = _theTypeOfTraffic;

				if (minDistanceToSpawn > maxDistanceToPlayer)
				{
					Debug.LogError("Minimum distance is bigger than maximum distance for: " + _theTypeOfTraffic + " . This is not possible.");
				}
			}

			public void ReInitialize()
			{
				trafficInGame = new List<TrafficClass>();
				amountOfTrafficInGame = 0;
			}

			public enum TypeOfTraffic
			{
				None = 0,
				Cars = 0,
				Pedestrian = 1,
				Train = 2
			}
		}

		/// <summary>
		/// Both bounds grow by one, so the fill step keeps one more car from the next frame on; the
		/// new minimum is returned.
		/// </summary>
		public int AddCar()
		{
			carTraffic.MinAmount++;
			carTraffic.MaxAmount++;
			return carTraffic.MinAmount;
		}
		public int AddPedestrian()
		{
			pedestrianTraffic.MinAmount++;
			pedestrianTraffic.MaxAmount++;
			return pedestrianTraffic.MinAmount;
		}
	}
}
