/*
 * Base traffic light whose Passable state follows the TrafficLightGroups it belongs to, and which
 * reports players passing through its trigger. CheckIfTurnedOn recomputes the state from the
 * groups, and SwitchLights updates subclass visuals only when that state changes. OnTriggerEnter
 * raises TrafficLightCollisionEvent for every collider and counts Player colliders. When a Player
 * collider leaves, CheckIfOnRightSide raises ThroughGreenLightEvent on green, or a
 * ThroughRedLightEvent on red, through the event system's Instance.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Traffic
{
    public class TrafficLight : MonoBehaviour
    {
        public delegate void TrafficLightCollision(Collider _collider, TrafficLight _theTrafficLight);

        public event TrafficLightCollision TrafficLightCollisionEvent;

        [SerializeField]
        private Transform border;

        /// <summary>
        /// Number of Player-tagged colliders currently inside the trigger; a vehicle with several
        /// such colliders counts each one.
        /// </summary>
        private int playersEntered;
        /// <summary>
        /// Limits red-light events while Player colliders remain inside: it is set on the first red
        /// exit and cleared when the count reaches zero.
        /// </summary>
        private bool playerPenalized;

        private List<TrafficLightGroup> theGroupsIBelongTo = new List<TrafficLightGroup>();
        protected bool passable = true;

        #region Properties

        public Transform Border
        {
            get
            {
                return border;
            }
        }

        public List<TrafficLightGroup> TheGroupsIBelongTo
        {
            get
            {
                return theGroupsIBelongTo;
            }
        }

        public bool Passable
        {
            get
            {
                return passable;
            }
        }

        #endregion

        #region Unity messages

        protected virtual void Awake()
        {
            SwitchLights();
        }

        #endregion

        #region Public functions

        public virtual void LightUpdate()
        {
        }

        /// <summary>
        /// Any group with Passable false makes the light red; a light with no groups, or only null
        /// ones, turns green.
        /// </summary>
        public bool CheckIfTurnedOn()
        {
            foreach (TrafficLightGroup group in theGroupsIBelongTo)
            {
                if (group != null && !group.Passable)
                {
                    SwitchPassable(false);
                    return false;
                }
            }

            SwitchPassable(true);
            return true;
        }

        protected virtual void SwitchPassable(bool newPassable)
        {
            // Skipping equal values avoids redrawing the lights on every check.
            if (newPassable != passable)
            {
                passable = newPassable;
                SwitchLights();
            }
        }

        protected virtual void SwitchLights()
        {

        }

        public void AssignToGroup(TrafficLightGroup theGroup)
        {
            if (!theGroupsIBelongTo.Contains(theGroup))
            {
                theGroupsIBelongTo.Add(theGroup);
            }
        }

        #endregion

        #region Unity messages

        /// <summary>
        /// Raises TrafficLightCollisionEvent for every collider and counts Player colliders.
        /// </summary>
        public virtual void OnTriggerEnter(Collider other)
        {
            if (TrafficLightCollisionEvent != null)
                TrafficLightCollisionEvent(other, this);
            
            if (other.tag == "Player")
                playersEntered++;
        }
        
        public virtual void OnTriggerExit(Collider other)
        {
            // The count guard keeps playersEntered from going below zero on exits with no matching
            // entry.
            if (playersEntered > 0 && other.tag == "Player")
            {
                playersEntered--;
                if (playersEntered <= 0)
                {                    
                    // Cleared before the check below, so the last Player collider to leave can
                    // raise the red event even if an earlier one did.
                    playerPenalized = false;
                }
                
                CheckIfOnRightSide(other.transform);
            }
        }
        #endregion
        
        private void CheckIfOnRightSide(Transform player)
        { 
            if(passable)
                WelbeVel.Events.EventSystem.Instance.Raise(new ThroughGreenLightEvent());
            
            if (!passable && !playerPenalized)
            {
                playerPenalized = true;
                // Only a player whose position lies on the negative local x side of the light is
                // penalised. The flag is set either way, so an exit on the other side also blocks
                // red events from other Player colliders still inside.
                if(transform.InverseTransformPoint(player.position).x < 0)
                    WelbeVel.Events.EventSystem.Instance.Raise(new ThroughRedLightEvent());
            }
        }
    }
}
