/*
 * Swings a gate transform between two local Euler rotations over a fixed time, and can close it
 * again after a delay. Start copies the inspector durations into baseTimer and baseTimerStayOpen,
 * then zeroes the public fields. From then on those fields are running countdowns that Update
 * lowers each frame. Open and Close flip currentlyOpened and restart the swing. When the swing
 * countdown reaches zero, Reset snaps the gate to its end pose and, if the gate is open, raises
 * GatesOpenedEvent.
 */
using UnityEngine;

public class BaseParkingGate : MonoBehaviour
{
	[SerializeField]
	private Transform 	parkingGate;
	[SerializeField]
	private Vector3		closedRotation;
	[SerializeField]
	private Vector3		openedRotation;

	private Vector3		startRotation;
	private Vector3 	endRotation;

	private Vector3		increment;

    /// <summary>
    /// Set in the inspector as the swing duration; after Start it holds the seconds left in the
    /// current swing, and is zero when idle.
    /// </summary>
    public float timeInSecondsToRotate = 1.5f;
    [SerializeField]
    protected bool currentlyOpened = false;
	
	protected float 	baseTimer;
    [SerializeField]
    protected float timeInSecondsToStayOpen = 2f;
	protected float		baseTimerStayOpen;

	public delegate void GatesOpened();

    public event GatesOpened GatesOpenedEvent;

    // Use this for initialization
    protected virtual void Start ()
	{
		baseTimer = timeInSecondsToRotate;
		timeInSecondsToRotate = 0;
		baseTimerStayOpen = timeInSecondsToStayOpen;
		timeInSecondsToStayOpen = 0;
		Reset(true);
	}

	private void Reset(bool ended)
	{
		if(ended)
		{
			if(currentlyOpened)
			{
				parkingGate.localEulerAngles = openedRotation;

                if(GatesOpenedEvent != null)
                    GatesOpenedEvent();
			}
			else if(!currentlyOpened)
			{
				parkingGate.localEulerAngles = closedRotation;
			}
		}
		else if(!ended)
		{
			if(currentlyOpened)
			{
				parkingGate.localEulerAngles = closedRotation;
			}
			else if(!currentlyOpened)
			{
				parkingGate.localEulerAngles = openedRotation;
			}
		}
	}
	
	// Update is called once per frame
	protected virtual void Update ()
	{
		if(timeInSecondsToRotate > 0)
		{
			timeInSecondsToRotate -= Time.deltaTime;
			if(timeInSecondsToRotate <= 0)
			{
				Reset(true);
			}
			else
			{
				// Moves linearly by the elapsed share of the swing: with baseTimer 1.5 and 0.5 s
				// left, the gate sits two thirds of the way from startRotation to endRotation.
				// Each Euler component is interpolated separately.
				Vector3 newRotation = startRotation + (increment - (increment * (timeInSecondsToRotate/baseTimer)));	
				parkingGate.localEulerAngles = newRotation;
			}
		}

		if(timeInSecondsToStayOpen > 0)
		{
			timeInSecondsToStayOpen -= Time.deltaTime;
			// Only a value below zero triggers the close; CancelClose pushes the value to -5 so
			// neither branch runs.
			if(timeInSecondsToStayOpen < 0)
			{
				Close();
			}
		}
	}

	private void SetStartAndEndRotation()
	{
		if(currentlyOpened)
		{
			startRotation = closedRotation;
			endRotation = openedRotation;
		}
		else if(!currentlyOpened)
		{
			endRotation = closedRotation;
			startRotation = openedRotation;
		}
	}
	
	protected void StartRotating()
	{
		SetStartAndEndRotation();
		increment = endRotation - startRotation;

		// An idle gate has zero here, so the next line gives a full swing of baseTimer.
		if(timeInSecondsToRotate <= 0)
		{
			timeInSecondsToRotate = 0;
		}

		// Reversing mid-swing reuses the elapsed time, so the gate turns back from where it is.
		// For example, if the gate is opening with 0.5 of 1.5 s left, Close sets the countdown to
		// 1.0, and the first frame again lands two thirds of the way from closed.
		timeInSecondsToRotate = baseTimer - timeInSecondsToRotate;
	}

	public void Open()
	{
		currentlyOpened = true;
		StartRotating();
	}

	public void OpenImmediately()
	{
		currentlyOpened = true;
		SetStartAndEndRotation();
		Reset(true);
	}

	public void Close()
	{
		currentlyOpened = false;
		StartRotating();
	}
	
	public void CloseAfterSeconds(float seconds)
	{
		timeInSecondsToStayOpen = seconds;
	}
	
	public void CancelClose()
	{
		timeInSecondsToStayOpen = -5f;
	}
}
