/*
 * Turns this object every frame to face player, which is hidden in the inspector and must be set
 * from code.
 */
using UnityEngine;

public class RCCChildFixedCam : MonoBehaviour {

	[HideInInspector]public Transform player;


	void  Start (){

	}
	
	void  Update (){
		transform.LookAt(player);
	}
}
