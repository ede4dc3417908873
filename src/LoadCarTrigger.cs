using UnityEngine;
using WelbeVel.Events;


/// <summary>
/// A car place on the truck. When the car being driven comes onto it, the car is handed to the
/// truck, which parks it on parkingSpot and hides this trigger, and EnteredParkingSpotEvent is
/// raised. Only the driven vehicle's controller is enabled, and the truck's own is not then.
/// </summary>
public class LoadCarTrigger : MonoBehaviour
{
	public Transform		parkingSpot;
	public PlayerVariables	playerVar;


	private void OnTriggerEnter( Collider other )
	{
		// A car has several colliders; once it is loaded this trigger is hidden and the rest are
		// ignored.
		if( !gameObject.activeInHierarchy )
		{
			return;
		}

		RCCCarControllerV2 car = other.GetComponentInParent<RCCCarControllerV2>();

		if( car != null && car.enabled && car.gameObject != playerVar.gameObject )
		{
			CarInfo carInfo			= new CarInfo();
			carInfo.Controller		= car;
			carInfo.PlayerVariables	= car.GetComponent<PlayerVariables>();

			if( playerVar.AddCar( carInfo ) )
			{
				EventSystem.Instance.Raise( new EnteredParkingSpotEvent() );
			}
		}
	}
}
