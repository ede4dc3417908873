/*
 * Base for objects that travel toward a target point. Initialize sets the start and target
 * waypoint and keeps the serialized speed as a base value that later Initialize calls restore.
 * Move steps the transform toward the target read by CalculateTargetPosition. Subclasses override
 * UpdatePoint to choose the next target once the current one is reached.
 */
using UnityEngine;

namespace Traffic
{

    public class MoveableClass : MonoBehaviour
    {
        [SerializeField]
        protected float movementSpeed;
        /// <summary>
        /// Stays at infinity until the first Initialize copies movementSpeed into it.
        /// </summary>
        protected float baseMovementSpeed = float.PositiveInfinity;
        [SerializeField]
        private float rotationSpeed;

        protected WayPoint startWayPoint;
        protected Vector3 startPosition;
        protected WayPoint targetWayPoint;
        protected float journeyLength;
        protected WayPointManager.Line currentLine;
        protected BezierPoint targetBezier;
        protected Vector3 targetPosition;
        protected Transform myTransform;
        protected bool firstInitialize = true;

        public WayPoint StartWayPoint
        {
            get
            {
                return this.startWayPoint;
            }
        }

        public WayPoint TargetWayPoint
        {
            get
            {
                return this.targetWayPoint;
            }
        }

        public virtual void Initialize(WayPoint _startWayPoint, Transform _playerCar, TrafficManager _theTrafficManager)
        {
            this.startWayPoint = _startWayPoint;
            this.targetWayPoint = _startWayPoint;
            // The first call records the serialized speed; later calls restore it, undoing speed
            // changes made while moving.
            if (firstInitialize)
            {
                firstInitialize = false;
                this.baseMovementSpeed = this.movementSpeed;
            }
            else
            {
                this.movementSpeed = this.baseMovementSpeed;
            }

            myTransform = transform;
        }

        protected virtual void Move()
        {
            Move(Time.deltaTime);
        }

        /// <summary>
        /// RecalculateTrajectory restarts from the current position on every call, so the Lerp
        /// fraction always covers movementSpeed * timeMoved. For example, speed 5, time 0.02 and
        /// distance 10 give 0.01, which is a step of 0.1 units. Lerp clamps the fraction at 1, so
        /// the last step lands on the target.
        /// </summary>
        protected virtual void Move(float timeMoved)
        {
            RecalculateTrajectory();

            // Within 0.1 units the target counts as reached, and UpdatePoint, which is empty here,
            // lets a subclass pick the next one.
            if (this.journeyLength < 0.1f)
            {
                UpdatePoint();
            }

            float distCovered = movementSpeed * timeMoved / this.journeyLength;
            myTransform.position = Vector3.Lerp(this.startPosition, this.targetPosition, distCovered);

            Vector3 targetDir = this.targetPosition - myTransform.position;
            if (targetDir != Vector3.zero)
            {
                Quaternion targetRotation = Quaternion.LookRotation(targetDir);
                // Turns a fixed fraction of the remaining angle per frame, using Time.deltaTime
                // even when another time is passed in.
                float rotationStep = this.rotationSpeed * Time.deltaTime;
                myTransform.rotation = Quaternion.Lerp(myTransform.rotation, targetRotation, rotationStep);
            }
        }

        protected virtual void UpdatePoint()
        {
        }

        protected void CalculateTargetPosition()
        {
            // A bezier target takes priority over the waypoint.
            if (this.targetBezier != null)
            {
                this.targetPosition = this.targetBezier.myPosition;
            }
            else if (this.targetWayPoint != null)
            {
                this.targetPosition = this.targetWayPoint.transform.position;
            }
            else
            {
                Debug.LogError("Both the targetbezier and the targetposition is null");
            }
        }

        protected void RecalculateTrajectory()
        {
            this.startPosition = transform.position;

            CalculateTargetPosition();

            this.journeyLength = Vector3.Distance(this.startPosition, this.targetPosition);
        }
    }
}
