/*
 * Holds the player truck's scene references (direction arrow, seats, camera viewpoints, path to
 * the bus, door animation and car-loading triggers) and manages the cars carried on it. Loaded
 * cars form a stack in loadedCars. AddCar fills loadCarTrigger slots in order, parenting each car
 * to that trigger's parkingSpot, and GetCarFromTruck removes the most recent one. Awake must run
 * before AddCar, since it creates the list, hides every trigger and registers the ramp clips that
 * OpenRamp and CloseRamp play by name.
 */
using UnityEngine;
using WelbeVel.Minimap.Impl;
using System.Collections.Generic;

public class PlayerVariables : MonoBehaviour
{
	#region Serialized private variables

	[SerializeField]
	private DirectionalArrow 		theDirectionalArrow;

	[SerializeField]
	private PassengerSeat[] 		placesToSit;
	[SerializeField]
	private PassengerSeat 			placeForDriverToSit;
	[SerializeField]
	private CameraViewPoint[] 		theCameraViewPoints;
	[SerializeField]
	private CameraViewPoint 		lookAtDoorViewPoint;

    [SerializeField]
    private Transform[] pathToBus;

    public Animation DoorObject;

	[SerializeField]
    private AnimationClip openAnimation;
	[SerializeField]
    private AnimationClip closeAnimation;

    public GameObject Trailer;
    public GameObject RemoveTrafficTrigger;
    /// <summary>
    /// Its length is the truck's car capacity; slot i receives the (i+1)th car loaded.
    /// </summary>
    public LoadCarTrigger[] loadCarTrigger;

	#endregion

    public MinimapIconMediator minimapIconMediator = null;

    /// <summary>
    /// Starts as Close, the first enum value, and only changes when a ramp clip actually plays.
    /// </summary>
    public RampType rampState
    {
        set;
        get;
    }

	#region Properties

	/// <summary>
	/// Directional arrow of the player that will follow the selected location.
	/// </summary>
	public DirectionalArrow TheDirectionalArrow
	{
		get
		{
			return theDirectionalArrow;
		}
	}

	/// <summary>
	/// Seats of the people available for the player to sit
	/// </summary>
	public PassengerSeat[] PlacesToSit
	{
		get
		{
			return placesToSit;
		}
	}

	/// <summary>
	/// Seat of the driver
	/// </summary>
	public PassengerSeat PlaceForDriverToSit
	{
		get
		{
			return placeForDriverToSit;
		}
	}

	/// <summary>
	/// The camera view points used to look at the player (is chosen in the script Options)
	/// </summary>
	public CameraViewPoint[] TheCameraViewPoints
	{
		get
		{
			return theCameraViewPoints;
		}
	}

	/// <summary>
	/// Camera viewpoint that looks at the door of the truck
	/// </summary>
	public CameraViewPoint LookAtDoorViewPoint
	{
		get
		{
			return lookAtDoorViewPoint;
		}
	}

	#endregion

    public enum RampType
    {
        Close,
        Open
    }

	#region Path to bus

    /// <summary>
	/// The transforms to follow in order to get to the bus.
	/// </summary>
    public Transform[] PathToBus
    {
		get{return pathToBus;}
    }

	#endregion

	#region Animation of truck

	/// <summary>
	/// Open animation of the truck.
	/// </summary>
    public AnimationClip OpenAnimation
    {
    	get{return openAnimation;}
    }

	/// <summary>
	/// Close animation of the truck.
	/// </summary>
    public AnimationClip CloseAnimation
    {
    	get{return closeAnimation;}
    }

	#endregion

	/// <summary>
	/// Index i is the car parked on loadCarTrigger[i], and only the last car can be taken off.
	/// </summary>
	public List<CarInfo> loadedCars { get; set; }

	/// <summary>
	/// Loads the given car onto the next free parking spot of the truck.
	/// </summary>
	/// <param name="car">The car to load.</param>
	public bool AddCar(CarInfo car)
	{
		// With three triggers and two cars loaded, the new car takes slot 2; a fourth car is
		// refused and false is returned with nothing changed.
		if(loadedCars.Count < loadCarTrigger.Length)
		{
			loadedCars.Add(car);
			// The filled slot's trigger is hidden so it cannot be used again while the car sits
			// there.
			loadCarTrigger[loadedCars.Count - 1].gameObject.SetActive(false);

			Transform parkingSpot = loadCarTrigger[loadedCars.Count - 1].parkingSpot;
			car.Controller.transform.parent = parkingSpot;
			car.Controller.transform.localPosition = Vector3.zero;
			car.Controller.transform.localRotation = Quaternion.identity;

			// Kinematic, so physics does not move the car off the spot while it rides as a child
			// of the truck.
			car.Controller.GetComponent<Rigidbody>().isKinematic = true;

			return true;
		}

		return false;
	}

	/// <summary>
	/// Gets the last car that truck loaded.
	/// </summary>
	/// <returns>The car </returns>
	public CarInfo GetCarFromTruck()
	{
		if(loadedCars.Count > 0)
		{
			CarInfo toBeReturned = loadedCars[loadedCars.Count - 1];
			// World position is read before unparenting and written back, so the car stays where
			// it was on the truck; the Rigidbody is left kinematic here.
			Vector3 positionOfCar = toBeReturned.Controller.transform.position;
			toBeReturned.Controller.transform.parent = null;
			toBeReturned.Controller.transform.position = positionOfCar;

			loadedCars.RemoveAt(loadedCars.Count - 1);

			return toBeReturned;
		}

		return null;
	}

	/// <summary>
	/// Re-shows the trigger at index; indexes past the end are ignored.
	/// </summary>
	public void setParkingSpotActive(int index)
	{
		if(index < loadCarTrigger.Length)
			loadCarTrigger[index].gameObject.SetActive(true);
	}

	public void InitializeParkingSpots()
	{
		foreach(LoadCarTrigger trigger in loadCarTrigger)
		{
			if(trigger != null)
			{
				// Gives each trigger a reference back to this truck and hides it until
				// setParkingSpotActive shows it.
				trigger.playerVar = this;
				trigger.gameObject.SetActive(false);
			}
		}
	}

	#region Unity messages

	/// <summary>
	/// Awake this instance. Containing: Turn off directional arrow, close ramp, add the open and close animation.
	/// </summary>
	private void Awake()
	{
		loadedCars = new List<CarInfo>();
		UtilityFunctions.ChangeActiveState(RemoveTrafficTrigger, false);

		if(TheDirectionalArrow != null)
		{
			TheDirectionalArrow.TurnOff();
		}

		// The icon is hidden when the vehicle is made, so the one LevelHandler shows for the
		// driven vehicle stays shown.
		if (minimapIconMediator != null)
		{
			minimapIconMediator.gameObject.SetActive(false);
		}

		// rampState is still Close here, so no clip plays.
		CloseRamp();

		if(OpenAnimation != null)
		{
			// The clips are added under the fixed names that OpenRamp and CloseRamp pass to Play.
			DoorObject.AddClip(OpenAnimation, "OpenAnimation");
		}

		if(CloseAnimation != null)
		{
			DoorObject.AddClip(CloseAnimation, "CloseAnimation");
		}

		InitializeParkingSpots();
	}

	#endregion

	#region Animation controls truck

	/// <summary>
	/// Opens the ramp.
	/// </summary>
    public void OpenRamp()
    {
    	if(OpenAnimation == null || DoorObject == null)
    		return;

    	// The state check stops a second OpenRamp from replaying the clip while the ramp is
    	// already open.
    	if(rampState == RampType.Close)
        {
            DoorObject.Play("OpenAnimation");
            rampState = RampType.Open;
        }
    }

	/// <summary>
	/// Closes the ramp.
	/// </summary>
    public void CloseRamp()
    {
    	if(CloseAnimation == null || DoorObject == null)
    		return;

    	if(rampState == RampType.Open)
        {
            DoorObject.Play("CloseAnimation");
            rampState = RampType.Close;
        }
    }

	#endregion

	#region Nested type: Passenger seat

	/// <summary>
	/// The seat used for passengers in the truck.
	/// </summary>
	[System.Serializable]
	public class PassengerSeat
	{
		public Transform 	placeToSit;		// The transform of the seat
		public bool 		Available;		// Is this passenger seat free?
	}

	#endregion

	#region Nested type: Camera viewpoint

	/// <summary>
	/// Camera viewpoint.
	/// </summary>
	[System.Serializable]
	public class CameraViewPoint
	{
		public Transform ToLookAtPoint;		// The transform of the viewpoint
        public bool ForceAtLocation = false; // Whether or not to force the camera at a certain position
		
		// Camera variables
		public float Distance = 0f;
		/// <summary>
		/// With Distance and Height left at 0, the camera sits on the point itself.
		/// PlayerCamera.ChangeCameraViewPoint copies these fields but not ShowArrow or ArrowOffset.
		/// </summary>
		public float Height = 0f;
		public float HeightOffset = 0f;
		public float HeightDamping = 2f; 
		public float RotationDamping = 3f;
		public float MinimumFOV = 50f;
		public float MaximumFOV = 70f;
		public float MaximumTilt = 5f;
		
		public bool ShowArrow = true;		// Whether or not the arrow should be shown upon when this point is used.
		public Vector3 ArrowOffset = Vector3.zero;	// The offset of the arrow used.
	}

	#endregion
}
