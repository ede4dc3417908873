using UnityEngine;


/// <summary>
/// The minimap's camera. It keeps above its target, following the target's x and z at its own
/// height.
/// </summary>
public class MiniMapCamera : MonoBehaviour
{
	private Transform target;


	public void SetTarget( Transform _target )
	{
		target = _target;
	}


	private void LateUpdate()
	{
		if( target != null )
		{
			Vector3 position	= target.position;
			position.y			= transform.position.y;
			transform.position	= position;
		}
	}
}
