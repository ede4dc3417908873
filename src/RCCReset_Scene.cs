/*
 * Reloads the scene that is currently loaded whenever the R key is released.
 */
using UnityEngine;

public class RCCReset_Scene : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
		if (Input.GetKeyUp(KeyCode.R)) 
			Application.LoadLevel (Application.loadedLevel);
	}
}
