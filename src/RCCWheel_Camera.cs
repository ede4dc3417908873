using UnityEngine;

/// <summary>
/// Camera component whose Start and Update are empty, so it adds no behaviour.
/// </summary>
public class RCCWheel_Camera : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
