/*
 * Opens the gate when the first Player collider enters its trigger, or cancels a pending close if
 * it is already open. Once the last one leaves, it schedules the close after baseTimerStayOpen
 * seconds; objectsInside counts those colliders.
 */
using UnityEngine;

public class ParkingGate : BaseParkingGate
{
	private int objectsInside;

	#region Unity messages

	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			if(objectsInside == 0)
			{
				if(!currentlyOpened)
					Open();
				else
					CancelClose();
			}
		
			objectsInside ++;
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		if(other.tag == "Player")
		{
			objectsInside --;
			if(objectsInside == 0)
				CloseAfterSeconds(baseTimerStayOpen);
		}
	}

	#endregion
}
