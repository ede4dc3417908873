/*
 * Moves input toward 1 while the button is held and back toward 0 when it is released, at
 * sensitivity units per second, kept between 0 and 1.
 */
using UnityEngine;

public class RCCNGUIController : MonoBehaviour {

	public float input;
	public float sensitivity = 3f;
	
	private bool pressing;

	void Start (){
	
	}

	void OnPress (bool isPressed){
		
		if (isPressed)
			pressing = true;
		else
			pressing = false;
	}

	void Update(){

		// With sensitivity 3, going from 0 to 1 takes about a third of a second of holding, and
		// returning takes the same after release.
		if (pressing)
			input += Time.deltaTime * sensitivity;
		else
			input -= Time.deltaTime * sensitivity;
		
		if (input < 0)
			input = 0f;
		if (input > 1)
			input = 1f;
	}
}
