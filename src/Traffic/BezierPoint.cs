/*
 * Component storing a single position, myPosition; Line.bPoints lists these.
 */
using UnityEngine;

namespace Traffic
{
	public class BezierPoint : MonoBehaviour 
	{
		public Vector3 myPosition;
	}
}
