/*
 * Points an arrow at whatever Target is set to; while there is no target, its renderer is hidden
 * and the component stops updating.
 */
using UnityEngine;

public class DirectionalArrow : MonoBehaviour
{
	private Transform 	target;
	private Vector3 	eulerAngles;

	#region Properties

	public Transform Target
	{
		set
		{
			target = value;
			
			if(target == null)
			{
				TurnOff();
			}
			else
			{
				TurnOn();
			}
		}
		get
		{
			return target;
		}
	}

	#endregion

	#region Unity messages

	private void Awake()
	{
		if(!UtilityFunctions.IsInGame())
        {
        	TurnOff();
        }
        else
        {
        	// The arrow's starting local rotation is kept and applied after LookAt each physics
        	// step, so the model's rest rotation is added on top of the aim.
        	eulerAngles = transform.localEulerAngles;
        }
	}

	private void FixedUpdate()
	{
		if(Target != null)
		{
			transform.LookAt(Target.position);
			transform.Rotate(eulerAngles);
		}
	}

	#endregion

	#region Public functions

	public void TurnOff()
	{
		GetComponent<Renderer>().enabled = false;
		enabled = false;
	}

	public void TurnOn()
	{
		GetComponent<Renderer>().enabled = true;
		enabled = true;
	}

	#endregion
}
