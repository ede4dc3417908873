// Stand-in for the car controller asset: a small arcade car. Once Initialize() has taken its Rigidbody, each
// frame while it is enabled, not paused and its Rigidbody is not kinematic, it reads its on-screen controls
// (mobileController) or the Vertical/Horizontal axes, speeds up on gas, brakes on the pedal against its motion
// (brake going forward, gas going backward), reverses on brake from rest, steers about its up axis in
// proportion to its speed, moves its transform forward, and keeps playerRigid.velocity and speed (km/h) current.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour {

	public enum MobileGUIType { UIController }

	public bool mobileController;
	public bool steeringWheelControl;
	public MobileGUIType _mobileControllerType;

	public RCCUIController gasPedalUI;
	public RCCUIController brakePedalUI;
	public RCCUIController leftArrowUI;
	public RCCUIController rightArrowUI;
	public RCCUIController handbrakeUI;

	public Rigidbody playerRigid;
	public float speed;

	public float maxSpeed = 100f;		// km/h forward
	public float maxReverseSpeed = 30f;	// km/h backward
	public float acceleration = 5f;		// m/s² at full gas
	public float brakeForce = 10f;		// m/s² at full brake or handbrake
	public float turnRate = 60f;		// degrees per second at full lock, from 10 km/h up

	const float Stopped = 0.1f;			// m/s: slower than this the car is at rest
	bool paused;
	Vector3 pausedVelocity;
	float braking;

	public void Initialize () {
		playerRigid = GetComponent<Rigidbody>();
	}

	public void Pause () {
		if (!paused && playerRigid != null) {
			pausedVelocity = playerRigid.velocity;
			playerRigid.velocity = Vector3.zero;
		}
		paused = true;
		speed = 0f;
		braking = 0f;
	}

	public void ContinueFromPause () {
		if (paused && playerRigid != null && !playerRigid.isKinematic)
			playerRigid.velocity = pausedVelocity;
		paused = false;
	}

	/// <summary>How hard the car brakes now: the pedal input against its motion, 0 at rest.</summary>
	public float brakeLevel () {
		return braking;
	}

	static float Input01 (RCCUIController control) {
		return control != null ? control.input : 0f;
	}

	static float TowardZero (float v, float amount) {
		return v > 0f ? Mathf.Max(v - amount, 0f) : -Mathf.Max(-v - amount, 0f);
	}

	void Update () {
		if (playerRigid == null || playerRigid.isKinematic)
			return;
		if (paused) {
			playerRigid.velocity = Vector3.zero;
			return;
		}
		float gas, brake, steer, handbrake = 0f;
		if (mobileController) {
			gas = Input01(gasPedalUI);
			brake = Input01(brakePedalUI);
			steer = Input01(rightArrowUI) - Input01(leftArrowUI);
			handbrake = Input01(handbrakeUI);
		} else {
			float vertical = Input.GetAxis("Vertical");
			gas = Mathf.Max(vertical, 0f);
			brake = Mathf.Max(-vertical, 0f);
			steer = Input.GetAxis("Horizontal");
		}

		float dt = Time.deltaTime;
		float v = transform.InverseTransformDirection(playerRigid.velocity).z;	// m/s along forward
		braking = v > Stopped ? brake : (v < -Stopped ? gas : 0f);
		if (braking > 0f)
			v = TowardZero(v, braking * brakeForce * dt);
		else if (gas != brake)
			v = Mathf.Clamp(v + (gas - brake) * acceleration * dt, -maxReverseSpeed / 3.6f, maxSpeed / 3.6f);
		else
			v = TowardZero(v, 1f * dt);	// rolling resistance
		v = TowardZero(v, handbrake * brakeForce * dt);

		float grip = Mathf.Clamp(v / (10f / 3.6f), -1f, 1f);
		transform.Rotate(new Vector3(0f, steer * turnRate * grip * dt, 0f));
		transform.position = transform.position + transform.forward * (v * dt);
		playerRigid.velocity = transform.forward * v;
		speed = Mathf.Abs(v) * 3.6f;
	}
}
