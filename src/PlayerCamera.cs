/*
 * Chase camera that follows followAndLookAt using the velocity of playerRigid. Update eases a roll
 * angle toward the sideways speed and widens the field of view with speed. LateUpdate runs after
 * movement and either pins the camera at a fixed world offset from the target, or swings it behind
 * the target with damped angle and height. ChangeCameraViewPoint swaps the target and settings
 * from a PlayerVariables.CameraViewPoint.
 */
using UnityEngine;

public class PlayerCamera : MonoBehaviour
{
	public 	float 		distance 				= 10f;
	public 	float 		height 					= 5f;
	public 	float		heightOffset			= 0.75f;
	public	float 		heightDamping 			= 2f;
	public 	float 		rotationDamping 		= 3f;
	public	float 		minimumFOV				= 50f;
	public 	float 		maximumFOV 				= 70f;
	public	float 		maximumTilt				= 15f;
	public bool ForceAtLocation;

	public 	Transform 	followAndLookAt;
	public 	Rigidbody 	playerRigid;

	private Camera 		cam;

	private float 		tiltAngle;
	private bool		pause;

	#region Properties

	public bool Pause
	{
		set
		{pause = value;}
	}

	#endregion

	#region Unity functions

	private void Start()
	{
		cam = GetComponent<Camera>();
	}
	
	private void Update()
	{
		// The camera holds while paused, as the car and the level do.
		if(!followAndLookAt || pause)
		{		
			return;
		}

		if (playerRigid == null)
		{
			Debug.Log("No rigidbody assigned");
			return;
		}
		
		// Sideways speed in the target's space, times two, becomes the wanted roll; it is clamped
		// to maximumTilt and eased in at twice the frame time. For example, 5 units a second
		// sideways wants 10 degrees.
		tiltAngle = Mathf.Lerp(tiltAngle, Mathf.Clamp(followAndLookAt.InverseTransformDirection(playerRigid.velocity).x * 2, -maximumTilt, maximumTilt), Time.deltaTime * 2);

		if(!cam)
		{
			cam = GetComponent<Camera>();
		}
		
		// Lerp clamps its factor, so full maximumFOV is reached at 50 units a second; at 25 units
		// a second the defaults give 60.
		cam.fieldOfView = Mathf.Lerp(minimumFOV, maximumFOV, playerRigid.velocity.magnitude * 3 / 150);
	}

	private void LateUpdate()
	{
		if(!followAndLookAt || ! playerRigid || pause)
		{
			return;
		}

        if (ForceAtLocation)
        {
            transform.eulerAngles = followAndLookAt.eulerAngles;
            // Offsets use world forward and up, not the target's axes, so the position does not
            // turn with the vehicle.
            transform.position = followAndLookAt.position + Vector3.forward * distance + Vector3.up * height;
        }
        else
        {   
		    float directionAdjust = playerRigid.transform.InverseTransformDirection(playerRigid.velocity).z *  3;
   
            float wantedAngle = followAndLookAt.eulerAngles.y;
            float wantedHeight = followAndLookAt.position.y + height;
		
		    float currentAngle = transform.eulerAngles.y;
		    float currentHeight = transform.position.y;
   
            // Reversing faster than about 0.67 units a second (forward speed times 3 below -2)
            // adds 180 to the wanted angle, so the camera swings round in front of the vehicle and
            // looks back at it.
            if(directionAdjust < -2)
			    wantedAngle = followAndLookAt.eulerAngles.y + 180;
            
            currentAngle = Mathf.LerpAngle(currentAngle, wantedAngle, rotationDamping * Time.deltaTime);
		    currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
            
		    Quaternion currentRotation = Quaternion.Euler(0, currentAngle, 0);
   
		    // Places the camera distance units behind the target along the damped angle, then
		    // overrides only the height with the damped value.
		    transform.position = followAndLookAt.position;
            transform.position -= currentRotation * Vector3.forward * distance;
		    transform.position = new Vector3(transform.position.x,currentHeight,transform.position.z);
		    transform.LookAt(new Vector3(followAndLookAt.position.x, followAndLookAt.position.y + heightOffset, followAndLookAt.position.z));
            
		    transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, Mathf.Clamp(tiltAngle, -maximumTilt, maximumTilt));
        }
	}

	#endregion

	#region Change camera variables

    public void ChangeCameraViewPoint(PlayerVariables.CameraViewPoint newCameraViewPoint)
    {
        if (newCameraViewPoint == null)
            return;

        followAndLookAt = newCameraViewPoint.ToLookAtPoint;

        ForceAtLocation = newCameraViewPoint.ForceAtLocation;
        // Snaps the camera onto the new point first, so damping starts from there instead of
        // sliding over from the old view.
        transform.position = followAndLookAt.position;
        transform.eulerAngles = followAndLookAt.eulerAngles;

        distance = newCameraViewPoint.Distance;
        height = newCameraViewPoint.Height;
        heightOffset = newCameraViewPoint.HeightOffset;
        heightDamping = newCameraViewPoint.HeightDamping;
        rotationDamping = newCameraViewPoint.RotationDamping;
        minimumFOV = newCameraViewPoint.MinimumFOV;
        maximumFOV = newCameraViewPoint.MaximumFOV;
        maximumTilt = newCameraViewPoint.MaximumTilt;
    }

	#endregion
}
