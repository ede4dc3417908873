/*
 * A train cart that moves only when its train calls MoveCart, following lines queued in NextLines
 * instead of choosing its own. UpdatePoint steps through a line's bezier points the way
 * TrafficClass does, then takes the oldest queued line. With the queue empty it sets reachedEnd,
 * after which MoveCart no longer moves the cart.
 */
using UnityEngine;
using System.Collections.Generic;
using Line = Traffic.WayPointManager.Line;

namespace Traffic
{
	public class TrafficTrainCart : MoveableClass
	{
		private Bounds myBounds;
		public Bounds MyBounds { get { return myBounds; } }

		private int bezierIndex;
		public bool Active = false;
		private bool reachedEnd = false;

		private List<Line> nextLines = new List<Line>();
		public List<Line> NextLines { get { return nextLines; } }

		private bool reachedBegin = false;
		public bool ReachedBegin { get { return reachedBegin; } }

		public bool ReachedEnd { get { return reachedEnd; } }

		public void Awake()
		{
			Collider cartCollider = GetComponent<Collider>();
			// Collider.bounds is the world-space box at Awake; the train spaces its carts by its z
			// size.
			myBounds = cartCollider.bounds;
		}

		public void MoveCart(float timeMoved)
		{
			if (!reachedEnd)
			{
				Move(timeMoved);
            }
		}

		protected override void UpdatePoint()
		{
			// Set on the first UpdatePoint call and never cleared; the train shows and enables a
			// cart once this is true.
			reachedBegin = true;

			bezierIndex++;

			int numberOfBezierPoints = currentLine != null && currentLine.bPoints != null ? currentLine.bPoints.Count : 0;
			if (bezierIndex >= numberOfBezierPoints)
			{
				if (bezierIndex > numberOfBezierPoints)
				{
					if (nextLines.Count > 0)
					{
						currentLine = nextLines[0];
						nextLines.RemoveAt(0);

						startWayPoint = currentLine.Start;
						targetWayPoint = currentLine.End;

						bezierIndex = -1;
						UpdatePoint();
                    }
                    else
					{
						reachedEnd = true;
					}
				}
				else
				{
					targetBezier = null;
					RecalculateTrajectory();
				}
			}
			else
			{
				targetBezier = currentLine.bPoints[bezierIndex];
				RecalculateTrajectory();
			}
		}
	}
}
