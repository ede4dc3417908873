/*
 * Keeps separate waypoint lists for cars, pedestrians and trains, and exposes itself through the
 * static instance field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Traffic
{
	public class WayPointManager : MonoBehaviour
	{
		public List<WayPoint> TrafficCarWayPointList = new List<WayPoint>();
		public List<WayPoint> PedestriansWayPointList = new List<WayPoint>();
		public List<WayPoint> TrainWayPointList = new List<WayPoint>();

		public static WayPointManager instance;

		void Start()
		{
			// Set in Start, so instance is not assigned until this object's Start has run.
			instance = this;
		}

		/// <summary>
		/// A Line joins a Start and End waypoint through an ordered list of BezierPoints.
		/// </summary>
		[Serializable]
		public class Line
		{
			public WayPoint Start;
			public WayPoint End;
			public List<BezierPoint> bPoints = new List<BezierPoint>();
		}
	}
}
