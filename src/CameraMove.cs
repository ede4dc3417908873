/*
 * Moves a free camera while UI buttons are held, and forwards other buttons to a TrafficManager.
 * Each direction has a press method that sets a flag and a Cancel method that clears it. Update
 * moves the camera along world axes for every set flag, so holding opposite buttons cancels out.
 */
using UnityEngine;

using Traffic;

public class CameraMove : MonoBehaviour
{
	private float 	speed = 75;
	public Transform theCamera;
	
	public TrafficManager theTrafficManager;
	
	#region Private variables
	
	private bool up;
	
	private bool down;
	
	private bool left;
	
	private bool right;
	
	private bool forward;
	
	private bool back;
	
	#endregion
	
	#region Unity functions
	
	private void Update()
	{
		// Vertical moves run at half speed: 37.5 units a second, against 75 horizontally.
		if(up)
		{
			theCamera.position += Vector3.up * Time.deltaTime * speed * 0.5f;
		}
		
		if(down)
		{
			theCamera.position -= Vector3.up * Time.deltaTime * speed * 0.5f;
		}
		
		if(left)
		{
			theCamera.position += Vector3.left * Time.deltaTime * speed;
		}
		
		if(right)
		{
			theCamera.position -= Vector3.left * Time.deltaTime * speed;
		}
		
		if(forward)
		{
			theCamera.position += Vector3.forward * Time.deltaTime * speed;
		}
		
		if(back)
		{
			theCamera.position -= Vector3.forward * Time.deltaTime * speed;
		}
	}
	
	#endregion
	
	#region GUI camera move
	
	public void CameraUp()
	{
		up = true;
	}
	
	public void CameraUpCancel()
	{
		up = false;
	}
	
	public void CameraDown()
	{
		down = true;
	}
	
	public void CameraDownCancel()
	{
		down = false;
	}
	
	public void CameraLeft()
	{
		left = true;
	}
	
	public void CameraLeftCancel()
	{
		left = false;
	}
	
	public void CameraRight()
	{
		right = true;
	}
	
	public void CameraRightCancel()
	{
		right = false;
	}
	
	public void CameraForward()
	{
		forward = true;
	}
	
	public void CameraForwardCancel()
	{
		forward = false;
	}
	
	public void CameraBack()
	{
		back = true;
	}
	
	public void CameraBackCancel()
	{
		back = false;
	}
	
	#endregion	
	
	#region Public functions
	
	/// <summary>
	/// Flipping enabled on the manager stops or resumes its Unity update calls; AddCar and
	/// AddPedestrian pass straight through to it.
	/// </summary>
	public void ToggleActive()
	{
		theTrafficManager.enabled = !theTrafficManager.enabled;
	}
	
	public void AddCar()
	{
		theTrafficManager.AddCar();
	}
	
	public void AddPedestrian()
	{
		theTrafficManager.AddPedestrian();
	}
	
	#endregion
}
