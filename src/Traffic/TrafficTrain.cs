using UnityEngine;
using System;
using System.Collections.Generic;
using WelbeVel.Events;

namespace Traffic
{
	/// <summary>
	/// Engine part of a train: carts are spawned in a row behind it and follow the lines the
	/// engine takes. Everything stays hidden and without collision until a cart turns itself on.
	/// </summary>
	public class TrafficTrain : TrafficClass
	{
		[SerializeField]
		private int minAmountOfCarts;
		[SerializeField]
		private TrafficTrainCart[] typeOfCartsForThisTrain;
		private List<TrafficTrainCart> myTrainCarts = new List<TrafficTrainCart>();

		[SerializeField]
		private bool allCartsAreSame;

		[SerializeField]
		private float delayTimer = 2f;
		private float baseDelayTimer;

		public class ImportantParts
		{
			public MeshRenderer[] theRenderers;
			public Collider[] theColliders;
		}

		private Dictionary<MoveableClass, ImportantParts> toChangeInEnabled = new Dictionary<MoveableClass, ImportantParts>();

		[SerializeField]
		private int maxAmountOfCarts = 5;
		private List<WayPoint> wayPointPath = new List<WayPoint>();

		private Bounds myBounds = new Bounds();

		public override void Initialize(WayPoint _startWayPoint, Transform _playerCar, TrafficManager _theTrafficManager)
		{
			// The delay is stored on the first Initialize and restored on later ones; this check
			// has to come before base.Initialize, which clears firstInitialize.
			if (firstInitialize)
			{
				baseDelayTimer = delayTimer;
			}
			else
			{
				delayTimer = baseDelayTimer;
			}

			// Set before base.Initialize, so the first line is already chosen as a train line.
			car = false;
			train = true;
			pedestrian = false;
			base.Initialize(_startWayPoint, _playerCar, _theTrafficManager);

			// Carts from an earlier use of this pooled object are destroyed before new ones are
			// built.
			foreach (TrafficTrainCart cart in myTrainCarts)
			{
				DestroyImmediate(cart.gameObject);
			}
			myTrainCarts.Clear();

			if (typeOfCartsForThisTrain.Length > 0)
			{
				// Range with ints excludes the upper bound: min 2 and max 5 give 2 to 4 carts.
				int amountOfCarts = UnityEngine.Random.Range(minAmountOfCarts, maxAmountOfCarts);

				TrafficTrainCart current = null;

				// The engine bounds are read once and kept; a default Bounds means not yet read.
				if (myBounds == new Bounds())
				{
					Collider c = gameObject.GetComponent<Collider>();
					myBounds = c.bounds;
				}

				// Each cart is placed half its length past the last one's back, then its other half is
				// added; with an engine 10 long and carts 6 long, cart 0 is 8 behind and cart 1 is 14.
				float forwardDistanceFromLastCart = myBounds.size.z * 0.5f;
				for (int i = 0; i < amountOfCarts; i++)
				{
					if (current == null || !allCartsAreSame)
					{
						current = typeOfCartsForThisTrain[UnityEngine.Random.Range(0, typeOfCartsForThisTrain.Length)];
					}

					GameObject theNewCart = Instantiate(current.gameObject) as GameObject;
					theNewCart.name = "Train Cart " + i;
					theNewCart.transform.parent = transform.parent;

					theNewCart.transform.rotation = transform.rotation;

					TrafficTrainCart newCart = theNewCart.GetComponent<TrafficTrainCart>();
					forwardDistanceFromLastCart += newCart.MyBounds.size.z * 0.5f;

					theNewCart.transform.position = transform.position - transform.forward * forwardDistanceFromLastCart;
					forwardDistanceFromLastCart += newCart.MyBounds.size.z * 0.5f;

					// Each cart heads for the start waypoint and then takes the engine's first line.
					newCart.Initialize(_startWayPoint, _playerCar, _theTrafficManager);
					newCart.NextLines.Add(currentLine);
					myTrainCarts.Add(newCart);
				}
			}

			toChangeInEnabled.Clear();
			MeshRenderer[] mr = gameObject.GetComponentsInChildren<MeshRenderer>(true);
			Collider[] mc = gameObject.GetComponentsInChildren<Collider>(true);

			ImportantParts ip = new ImportantParts();
			ip.theRenderers = mr;
			ip.theColliders = mc;
			toChangeInEnabled.Add(this, ip);

			foreach (TrafficTrainCart cart in myTrainCarts)
			{
				mr = cart.gameObject.GetComponentsInChildren<MeshRenderer>(true);
				mc = cart.gameObject.GetComponentsInChildren<Collider>(true);

				ip = new ImportantParts();
				ip.theRenderers = mr;
				ip.theColliders = mc;
				toChangeInEnabled.Add(cart, ip);
			}

			SetAllInActive();
		}

		public override void TrafficUpdate()
		{
			if (delayTimer > 0f)
			{
				delayTimer -= Time.deltaTime;
			}

			// The decrement only runs while the timer is above 0; a timer of 0 starts movement.
			if (delayTimer <= 0f)
			{
				base.TrafficUpdate();

				// Starts at -1 and ends as the index of the last finished cart; the
				// loop below destroys and removes indices 0 up to that value, so a finished cart goes.
				int lastFinishedCartIndex = -1;
				for (int i = 0; i < myTrainCarts.Count; i++)
				{
					TrafficTrainCart theCart = myTrainCarts[i];
					if (theCart.ReachedEnd)
					{
						lastFinishedCartIndex++;
					}
					else
					{
						theCart.MoveCart(Time.deltaTime);

						if (!theCart.Active && theCart.ReachedBegin)
						{
							ChangeActiveStateRenderers(theCart, true);
							theCart.Active = true;
						}
					}
				}

				for (int i = lastFinishedCartIndex; i >= 0; i--)
				{
					Destroy(myTrainCarts[i].gameObject);
					myTrainCarts.RemoveAt(i);
				}

				// The train is handed back only after its engine has ended and no carts are left.
				if (reachedEnd)
				{
					if (myTrainCarts.Count == 0)
					{
						if (theTrafficManager != null)
						{
							theTrafficManager.RemoveTraffic(this);
						}
					}
				}
			}
		}

		protected override void GetNewLine()
		{
			base.GetNewLine();

			if (!reachedEnd)
			{
				// Every cart gets each new line queued, so it follows the engine's route.
				foreach (TrafficTrainCart cart in myTrainCarts)
				{
					cart.NextLines.Add(currentLine);
				}
			}
		}

		public void SetAllInActive()
		{
			foreach(KeyValuePair<MoveableClass, ImportantParts> one in toChangeInEnabled)
			{
				foreach (MeshRenderer mr in one.Value.theRenderers)
				{
					mr.enabled = false;
				}
				foreach (Collider col in one.Value.theColliders)
				{
					col.enabled = false;
				}
			}
		}

		public void ChangeActiveStateRenderers(MoveableClass objectOfMeshRenderers, bool activity, bool checkIfContains = false)
		{
            // With checkIfContains false the key must exist, or the dictionary lookup throws.
            if (!checkIfContains || toChangeInEnabled.ContainsKey(objectOfMeshRenderers))
            {
                ImportantParts ip = toChangeInEnabled[objectOfMeshRenderers];

                foreach (MeshRenderer mr in ip.theRenderers)
                {
                    mr.enabled = activity;
                }
                foreach (Collider col in ip.theColliders)
                {
                    col.enabled = activity;
                }
            }
		}

		public override void ReachedEnd()
		{
			base.ReachedEnd();
            ChangeActiveStateRenderers(this, false);
		}
	}
}
