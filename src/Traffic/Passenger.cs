/*
 * Walks a passenger along a list of points to its seat, then sits it down. WalkToBus builds the
 * path from scene nodes and the assigned seat and starts walking. Each AnimatedPersonUpdate then
 * steps toward the first point, drops it when reached, and calls SitDown after the last one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Traffic
{

    [RequireComponent(typeof(Animation))]
    public class Passenger : AnimatedPerson
    {
        [SerializeField]
        private float movementSpeed = 2f;
        [SerializeField]
        private float rotationSpeed = 2f;
        private List<Vector3> path;

        /// <summary>
        /// Update where the character is going.
        /// </summary>
        public override void AnimatedPersonUpdate()
        {
            base.AnimatedPersonUpdate();

            if (moving)
            {
                Vector3 position = this.path[0];
                float distCovered = movementSpeed * Time.deltaTime / Vector3.Distance(transform.position, position);
                transform.position = Vector3.Lerp(transform.position, position, distCovered);

                Vector3 targetDir = position - transform.position;
                if (targetDir != Vector3.zero)
                {
                    Quaternion targetRotation = Quaternion.LookRotation(targetDir);
                    float rotationStep = this.rotationSpeed * Time.deltaTime;
                    transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, rotationStep);
                }

                // The fraction is the step length divided by the remaining distance, so 0.95 or
                // more means the point is about one step away. For example, speed 2 and a 0.02 s
                // frame give a 0.04 step, so the point is dropped within roughly 0.042 units.
                if (distCovered >= 0.95f)
                {
                    this.path.RemoveAt(0);
                    if (this.path.Count == 0)
                    {
                        SitDown(true);
                    }
                }
            }
        }

        /// <summary>
        /// Make the passenger walk towards the bus.
        /// </summary>
        /// <param name="nodes">
        /// Points of the path to the seat.
        /// </param>
        public void WalkToBus(Transform[] nodes)
        {
            // Needs a non-empty nodes array and a seat set through MySeat. The first point moves
            // the passenger along the start node's forward axis until it is level with that node.
            // The point before the seat lies on the end node's forward axis at the seat's depth.
            this.path = new List<Vector3>();
            Transform startNode = nodes[0];
            Vector3 localOffset = startNode.InverseTransformPoint(transform.position);
            Vector3 start = transform.position - startNode.forward * localOffset.z;
            this.path.Add(start);
            for (int i = 0; i < nodes.Length; i++)
            {
                this.path.Add(nodes[i].position);
            }
            Transform endNode = nodes[nodes.Length - 1];
            localOffset = endNode.InverseTransformPoint(mySeat.placeToSit.position);
            start = endNode.position + endNode.forward * localOffset.z;
            this.path.Add(start);
            path.Add(mySeat.placeToSit.position);

            this.moving = true;
            SwitchAnimation(Behaviour.Walk);
        }
    }
}
