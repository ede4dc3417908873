/*
 * Casts a ray forward from this object every frame. While the ray hits something within
 * maxRayDistance, a use prompt is drawn, and pressing E sends an Action message to the object that
 * was hit.
 */
using UnityEngine;

public class RCCEnterExitCamera  : MonoBehaviour
{    
	private bool showGui;

	public float maxRayDistance = 2f;
	
	void Update ()
	{
		Vector3 forward = gameObject.transform.TransformDirection(Vector3.forward);
		RaycastHit hit;
		
		if (Physics.Raycast (transform.position, forward, out hit, maxRayDistance)){
			showGui = true;			

			if (Input.GetKeyDown(KeyCode.E))
				hit.collider.gameObject.SendMessage("Action",SendMessageOptions.DontRequireReceiver);
 
		}else{
			showGui = false;		
		}	
   }
	
	void OnGUI (){
		if (showGui) 
			GUI.Label(new Rect(Screen.width-(Screen.width / 1.7f),Screen.height-(Screen.height / 1.4f),800,100), "Press ''E'' key to Use");
	}
}
