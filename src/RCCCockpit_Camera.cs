/*
 * Camera component whose Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;

public class RCCCockpit_Camera : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
