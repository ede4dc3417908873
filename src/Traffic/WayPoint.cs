/*
 * A traffic node that flags which of cars, pedestrians and trains may use it, and keeps a list of
 * Line segments; it also runs in edit mode.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Traffic
{
	[ExecuteInEditMode]
	public class WayPoint : MonoBehaviour
	{
		[Tooltip("Set this to true to allow it to be used by cars.")]
		public bool AllowCars = true;

		[Tooltip("Set this to true to allow it to be used by pedestrians.")]
		public bool AllowPedestrians = true;

		[Tooltip("Set this to true to allow it to be used by trains.")]
		public bool AllowTrains = true;

		public List<WayPointManager.Line> Lines = new List<WayPointManager.Line>();
	}
}
