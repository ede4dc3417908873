/*
 * Moves a traffic object along waypoint lines. Initialize puts it on targetWayPoint and picks a
 * first line, and TrafficUpdate calls Move while move is true. UpdatePoint steps through the
 * line's bezier points and then asks GetNewLine for a line leaving the reached waypoint. The car,
 * pedestrian and train flags set by subclasses limit which lines qualify; when none does,
 * ReachedEnd marks the end.
 */
using UnityEngine;
using System.Collections.Generic;
using Line = Traffic.WayPointManager.Line;

namespace Traffic
{
    public class TrafficClass : MoveableClass
    {
        protected TrafficManager theTrafficManager;

        private int bezierIndex;
        protected bool move = true;

        protected bool car;
        protected bool pedestrian;
        protected bool train;

        protected bool reachedEnd;

        protected Transform playerCar;

        public override void Initialize(WayPoint _startWayPoint, Transform _playerCar, TrafficManager _theTrafficManager)
        {
            // Movement stays off while the position, line and facing are set, and is switched on
            // at the end.
            move = false;

            reachedEnd = false;
            base.Initialize(_startWayPoint, _playerCar, _theTrafficManager);
            playerCar = _playerCar;
            theTrafficManager = _theTrafficManager;

            myTransform.position = targetWayPoint.transform.position;
            GetNewLine();

            Vector3 direction = targetPosition - myTransform.position;
            // A zero direction happens when the first target sits on the waypoint itself; it is
            // skipped because LookRotation needs a non-zero vector.
            if (direction != Vector3.zero)
            {
                Quaternion rotation = Quaternion.LookRotation(direction);
                myTransform.rotation = rotation;
            }

            move = true;
        }

        public virtual void TrafficUpdate()
        {
            if (move)
            {
                Move();
            }
        }

        protected override void UpdatePoint()
        {
            // Example with 2 bezier points: GetNewLine's -1 becomes 0 and 1 for the two points,
            // then 2 (equal to the count) clears targetBezier, and 3 fetches a new line. A line
            // with no points goes to the null target first and to the next line after that.
            bezierIndex++;

            int numberOfBezierPoints = currentLine != null && currentLine.bPoints != null ? currentLine.bPoints.Count : 0;
            if (bezierIndex >= numberOfBezierPoints)
            {
                if (bezierIndex > numberOfBezierPoints)
                {
                    GetNewLine();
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

        protected void ResumeMoving()
        {
            RecalculateTrajectory();
            move = true;
        }

        private void UpdateWayPoint()
        {
            startWayPoint = currentLine.Start;
            targetWayPoint = currentLine.End;
        }

        protected virtual void GetNewLine()
        {
            if (!reachedEnd)
            {
                // A line qualifies only with both ends present and, for each flag that is set,
                // both ends allowing that kind of traffic; with no flag set, any complete line
                // qualifies.
                List<Line> allLines = new List<Line>();
                foreach (Line line in targetWayPoint.Lines)
                {
                    if(line != null && line.Start != null && line.End != null)
                    {
                        if (!train || (line.Start.AllowTrains && line.End.AllowTrains))
                        {
                            if (!car || (line.Start.AllowCars && line.End.AllowCars))
                            {
                                if (!pedestrian || (line.Start.AllowPedestrians && line.End.AllowPedestrians))
                                {
                                    allLines.Add(line);
                                }
                            }
                        }
                    }
                }

                // With no usable line, ReachedEnd is called and currentLine keeps its old value.
                if (allLines.Count == 0)
                {
                    ReachedEnd();
                    return;
                }

                currentLine = allLines[Random.Range(0, allLines.Count)];
                // Set to -1 so that UpdatePoint's increment starts at bezier point 0.
                bezierIndex = -1;
                UpdateWayPoint();
                UpdatePoint();
            }
        }

        public virtual void ReachedEnd()
        {
            reachedEnd = true;
        }
    }
}
