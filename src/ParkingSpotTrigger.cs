using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// A parking spot of a level. Every vehicle carries two small colliders, one at its front and one
/// at its back, on objects whose names start with "HitSpot" and whose tag names the vehicle's kind
/// ("Truck" or "Car", as ParkingType). When both hit spots of one vehicle of this spot's kind are
/// inside this trigger, the spot tells its LevelHandler, and tells it again when one leaves.
/// </summary>
public class ParkingSpotTrigger : MonoBehaviour
{
	public enum ParkingType { Truck, Car }

	public ParkingType	parkingType;
	public LevelHandler	theLevelManager;

	private const string hitSpotName = "HitSpot";

	private List<Collider> hitSpotsInside = new List<Collider>();


	/// <summary>
	/// The vehicle is in the right direction when it faces the way the spot does.
	/// </summary>
	private void OnTriggerEnter( Collider other )
	{
		RCCCarControllerV2 vehicle = GetVehicle( other );

		if( vehicle != null && !hitSpotsInside.Contains( other ) )
		{
			hitSpotsInside.Add( other );

			if( CountHitSpotsInside( vehicle ) == 2 )
			{
				bool rightDirection = Vector3.Dot( vehicle.transform.forward, transform.forward ) > 0f;
				theLevelManager.EnteredBothHitSpots( this, rightDirection );
			}
		}
	}


	private void OnTriggerExit( Collider other )
	{
		RCCCarControllerV2 vehicle = GetVehicle( other );

		if( vehicle != null && hitSpotsInside.Remove( other ) && CountHitSpotsInside( vehicle ) == 1 )
		{
			theLevelManager.LeftParkingSpots( this );
		}
	}


	/// <summary>
	/// No exit comes for what is inside when the spot is switched off, so it is forgotten here.
	/// </summary>
	private void OnDisable()
	{
		hitSpotsInside.Clear();
	}


	/// <summary>
	/// The vehicle of a hit spot of this spot's kind, or null for any other collider.
	/// </summary>
	private RCCCarControllerV2 GetVehicle( Collider other )
	{
		if( other.name.StartsWith( hitSpotName ) && other.CompareTag( parkingType.ToString() ) )
		{
			return other.GetComponentInParent<RCCCarControllerV2>();
		}

		return null;
	}


	private int CountHitSpotsInside( RCCCarControllerV2 vehicle )
	{
		int count = 0;

		foreach( Collider hitSpot in hitSpotsInside )
		{
			if( hitSpot != null && hitSpot.GetComponentInParent<RCCCarControllerV2>() == vehicle )
			{
				count++;
			}
		}

		return count;
	}
}
