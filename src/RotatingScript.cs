/*
 * Spins the object by rotation degrees per second about its local axes; the default is one turn a
 * second around Z.
 */
using UnityEngine;

public class RotatingScript : MonoBehaviour
{
	[SerializeField]
	private Vector3 		rotation = new Vector3(0f,0f,360f);
	
	#region Unity messages

	private void Update()
	{
		transform.Rotate(rotation * Time.deltaTime);
	}

	#endregion
}
