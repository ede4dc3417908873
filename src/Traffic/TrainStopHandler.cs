/*
 * Runs a level crossing from train parts passing through its trigger. The first part to enter sets
 * the train lights to not passable, pauses the light handler's group switching, and starts a
 * countdown after which the gates close. When the last part has left, a second countdown opens the
 * gates. The first gate's GatesOpenedEvent then makes the lights passable again and resets the
 * open countdown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Traffic
{
	public class TrainStopHandler : MonoBehaviour
	{
		[SerializeField]
		private TrafficLightHandler theTrafficLightHandler;

		[SerializeField]
		private BaseParkingGate[] allParkingGates;

		[SerializeField]
		private TrafficLightGroup trainLights;

		private float baseTimeBeforeGatesClose;
		[Tooltip("After signalling that the train comes, first the lights will blink, then after this time, the gates will close.")]
		[SerializeField]
		private float timeBeforeGatesClose = 1f;
		[Tooltip("After the train is gone, then after this time, the gates will open.")]
		[SerializeField]
		private float timeBeforeGatesOpen = 1f;
		private float baseTimeBeforeGatesOpen;

		private bool trainComing;
		private bool gatesClosed;
		/// <summary>
		/// Counts train colliders inside the trigger, so an engine and its carts passing in a row
		/// count as one train.
		/// </summary>
		private int trainPartsInside;

		private BaseParkingGate eventGate;
		// The base values are taken in Awake, before a gate can call GatesHaveOpened from its own
		// Start.
		void Awake()
		{
			baseTimeBeforeGatesOpen = timeBeforeGatesOpen;
			baseTimeBeforeGatesClose = timeBeforeGatesClose;
		}

		private void OnEnable()
		{
			if (allParkingGates.Length > 0)
			{
				// Only the first gate's opening event is listened to; it stands for all the gates.
				eventGate = allParkingGates[0];
				eventGate.GatesOpenedEvent += GatesHaveOpened;
			}
		}

		private void OnDisable()
		{
			if (eventGate != null)
			{
				eventGate.GatesOpenedEvent -= GatesHaveOpened;
			}
		}

		// Update is called once per frame
		void Update()
		{
			if (trainComing)
			{
				if (!gatesClosed)
				{
					if (timeBeforeGatesClose > 0)
					{
						timeBeforeGatesClose -= Time.deltaTime;
					}

					if (timeBeforeGatesClose <= 0)
					{
						foreach (BaseParkingGate theGate in allParkingGates)
						{
							theGate.Close();
						}
						gatesClosed = true;
						// The close countdown is reset for the next train here; the open countdown
						// is reset in GatesHaveOpened.
						timeBeforeGatesClose = baseTimeBeforeGatesClose;
                    }
                }
			}
			else
			{
				if (gatesClosed)
				{
					if (timeBeforeGatesOpen > 0)
					{
						timeBeforeGatesOpen -= Time.deltaTime;
                    }

					if (timeBeforeGatesOpen <= 0)
					{
						foreach (BaseParkingGate theGate in allParkingGates)
						{
							theGate.Open();
						}

						gatesClosed = false;
					}
				}
			}
		}

		/// <summary>
		/// The first train part (engine or cart) entering the crossing signals the train; the last one
		/// leaving ends it.
		/// </summary>
		void OnTriggerEnter(Collider other)
		{
			// The && stops non-train colliders before the count changes. The postfix ++ compares
			// the old value: with 0 inside, the first part activates the crossing and makes the
			// count 1, and a second part makes it 2 without activating again.
			if (IsTrainPart(other) && trainPartsInside++ == 0)
			{
				ActivateTrainBehaviours();
			}
		}

		void OnTriggerExit(Collider other)
		{
			// The prefix -- compares the new value: 2 becomes 1 and nothing happens, while 1
			// becomes 0 and the train counts as gone.
			if (IsTrainPart(other) && --trainPartsInside == 0)
			{
				trainComing = false;
			}
		}

		private bool IsTrainPart(Collider other)
		{
			// GetComponentInParent searches the collider's own object and its parents, so a
			// collider on a child of a cart counts; when none is found, both "is" tests are false.
			MoveableClass part = other.GetComponentInParent<MoveableClass>();
			return part is TrafficTrain || part is TrafficTrainCart;
		}

		private void ActivateTrainBehaviours()
		{
			if (theTrafficLightHandler != null)
			{
				theTrafficLightHandler.ForceLightsNotPassable(trainLights);
				theTrafficLightHandler.PauseCalculateNextTrafficGroups();
			}

			trainComing = true;
		}

		private void GatesHaveOpened()
		{
			theTrafficLightHandler.UnPauseCalculateNextTrafficGroupsSwitch();
			theTrafficLightHandler.ForceLightsPassable(trainLights);
			timeBeforeGatesOpen = baseTimeBeforeGatesOpen;
		}
	}
}
