/*
 * Orbits this object around target at a fixed distance. Each LateUpdate, mouse movement turns yaw
 * and pitch, and pitch is kept between yMinLimit and yMaxLimit.
 */
using UnityEngine;

public class RCCCameraOrbit : MonoBehaviour {
	
	public Transform target;
	public float distance = 10.0f;
	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;
	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;
	float x = 0.0f;
	float y = 0.0f;
	
	void  Start (){
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		
		// Freezing the rotation stops physics from turning an attached Rigidbody, so only this
		// script sets the rotation.
		if(GetComponent<Rigidbody>()){
			GetComponent<Rigidbody>().freezeRotation = true;
		}
	}
	
	void LateUpdate (){
		if (target){
			x += Input.GetAxis("Mouse X") * xSpeed * 0.02f;
			y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
			
			y = ClampAngle(y, yMinLimit, yMaxLimit);
			Quaternion rotation = Quaternion.Euler(y, x, 0);
			
			
			// Places the camera distance units behind the target along the rotated back axis. With
			// no rotation and distance 10, it sits 10 units along -Z from the target.
			Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
			
			transform.rotation = rotation;
			transform.position = position;
		}
	}
	
	/// <summary>
	/// Wraps the angle by 360 once before clamping. For example, -380 becomes -20 and then clamps
	/// to the default minimum of -20.
	/// </summary>
	static float ClampAngle (float angle, float min, float max){
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}
