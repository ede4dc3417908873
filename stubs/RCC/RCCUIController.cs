// Stand-in for the car controller asset's on-screen pedal or arrow: the control whose input the car reads.
// While pressed, input rises toward 1, and after release it falls back to 0, at sensitivity units per second
// (the same easing as RCCNGUIController in src/). The host or a test presses it by setting pressing.
using UnityEngine;

public class RCCUIController : MonoBehaviour {

	public float input;
	public float sensitivity = 3f;
	public bool pressing;

	void Update () {
		input = Mathf.Clamp(input + (pressing ? 1f : -1f) * Time.deltaTime * sensitivity, 0f, 1f);
	}
}
