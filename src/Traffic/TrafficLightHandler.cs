using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Traffic
{

    /// <summary>
    /// Cycles groups of traffic lights between passable and not passable, and holds red every group
    /// that a passable group cancels out.
    /// </summary>
    public class TrafficLightHandler : MonoBehaviour
    {

        /// <summary>
        /// Groups of traffic lights that should activate at the same time.
        /// </summary>
        [SerializeField]
        private TrafficLightGroup[] allTrafficGroups;
        /// <summary>
        /// Calculate the new groups of traffic lights to be activated after this time.
        /// </summary>
        [SerializeField]
        private float timeTillTrafficLightsAreSwitched = 3f;
        /// <summary>
        /// Holds the inspector value so every switch restarts the countdown from the same length.
        /// </summary>
        private float baseTimeTillTrafficLightsAreSwitched;
        private bool pauseTrafficLightSwitch;
        /// <summary>
        /// Groups that cars have asked for. Each switch empties the active and inactive lists and
        /// then rebuilds them from this queue only.
        /// </summary>
        private List<TrafficLightGroup> nextTrafficLightGroups = new List<TrafficLightGroup>();
        /// <summary>
        /// TrafficLightGroups that need to be active at next swith.
        /// </summary>
        private List<TrafficLightGroup> activeTrafficLightGroups;
        /// <summary>
        /// Traffic light groups that are not allowed to be active at the second switch.
        /// </summary>
        private List<TrafficLightGroup> inactiveTrafficLightGroups;
        /// <summary>
        /// A list of all trafficlights in the game.
        /// </summary>
        private List<TrafficLight> allTrafficLights;

        public float TimeTillTrafficLightsAreSwitched
        {
            set
            {
                this.timeTillTrafficLightsAreSwitched = value;
            }
        }

        /// <summary>
        /// The lights must be collected before the random start, because
        /// ResetActiveStateOfTrafficGroups walks allTrafficLights.
        /// </summary>
        private void Awake()
        {
            if (this.allTrafficLights == null)
            {
                GetAllTrafficLights();
            }

            this.baseTimeTillTrafficLightsAreSwitched = this.timeTillTrafficLightsAreSwitched;
            // The lights get a state at startup without waiting for any car to ask.
            RandomizeTrafficLights();
        }

        /// <summary>
        /// A light shared by several groups is listed once, but it is still told about every group
        /// it belongs to.
        /// </summary>
        private void GetAllTrafficLights()
        {
            if (this.allTrafficGroups == null)
            {
                return;
            }

            this.allTrafficLights = new List<TrafficLight>();
            foreach (TrafficLightGroup group in this.allTrafficGroups)
            {
                foreach (TrafficLight light in group.TheTrafficLightsOfThisGroup)
                {
                    if (!this.allTrafficLights.Contains(light))
                    {
                        allTrafficLights.Add(light);
                    }

                    // AssignToGroup runs on every pass, so a light listed twice in one group is
                    // assigned to that group twice.
                    light.AssignToGroup(group);
                }
            }
        }

        /// <summary>
        /// Set the traffic lights to a specific state.
        /// </summary>
        /// <param name="traffic"></param>
        public void ForceLightsPassable(TrafficLightGroup traffic)
        {
            // The given group goes in before the queue is checked, so queued groups that conflict
            // with it stay red.
            ResetTrafficList();

            AddTrafficLightGroup(traffic);

            AddAdditionalTrafficLightGroups();
        }

        /// <summary>
        /// Set the traffic lights to not passable.
        /// </summary>
        /// <param name="traffic"></param>
        public void ForceLightsNotPassable(TrafficLightGroup traffic)
        {
            // The group is marked inactive first, so AddAdditionalTrafficLightGroups skips it even
            // if it is queued.
            ResetTrafficList();

            this.inactiveTrafficLightGroups.Add(traffic);

            AddAdditionalTrafficLightGroups();
        }

        /// <summary>
        /// Set the traffic lights randomly.
        /// </summary>
        private void RandomizeTrafficLights()
        {
            // Works on a copy, so removing groups here never shrinks the serialized array.
            List<TrafficLightGroup> theGroups = allTrafficGroups.ToList();
            ResetTrafficList();
            int listLength = theGroups.Count;
            // Each pass makes one random group passable and takes its conflicting groups out of
            // the pool. This leaves a set of active groups that do not conflict with each other.
            while (listLength > 0)
            {
                // Random.Range with int arguments leaves out the upper bound, so the index stays
                // in 0..listLength-1.
                TrafficLightGroup theChosenGroup = theGroups[Random.Range(0, listLength)];

                // Add to the list of active traffic lights that are allowed to go forward
                this.activeTrafficLightGroups.Add(theChosenGroup);

                // Remove from the full list
                theGroups.Remove(theChosenGroup);
                listLength--;

                // Add to the list which traffic is not allowed to go farwards.
                foreach (TrafficLightGroup cancelledOutTraffic in theChosenGroup.CancelsOutTheseTrafficGroups)
                {
                    // A group that lists itself would otherwise be both passable and not passable,
                    // and the later loop that sets it not passable would win.
                    if (cancelledOutTraffic != theChosenGroup)
                    {
                        this.inactiveTrafficLightGroups.Add(cancelledOutTraffic);
                        // listLength only drops when the group was still in the pool, so a
                        // conflict that was already removed is not counted twice.
                        if (theGroups.Remove(cancelledOutTraffic))
                        {
                            listLength--;
                        }
                    }
                    else
                    {
                        Debug.LogError("TrafficLightGroup " + theChosenGroup + " includes itself as a canceled out traffic group.");
                    }
                }
            }

            ResetActiveStateOfTrafficGroups();
        }

        /// <summary>
        /// Pause the traffic light switches, and wait for next calculation.
        /// </summary>
        public void PauseCalculateNextTrafficGroups()
        {
            this.pauseTrafficLightSwitch = true;
        }

        public void UnPauseCalculateNextTrafficGroupsSwitch()
        {
            this.pauseTrafficLightSwitch = false;
        }

        /// <summary>
        /// The countdown stays at zero until a car queues a group, so the switch happens on the
        /// first frame after a request. Lights still update while the switch is paused.
        /// </summary>
        private void Update()
        {
            if (!this.pauseTrafficLightSwitch)
            {
                // switch timer
                if (this.timeTillTrafficLightsAreSwitched > 0)
                {
                    this.timeTillTrafficLightsAreSwitched -= Time.deltaTime;
                }

                // Time to switch
                if (this.timeTillTrafficLightsAreSwitched <= 0 && nextTrafficLightGroups.Count > 0)
                {
                    this.timeTillTrafficLightsAreSwitched = this.baseTimeTillTrafficLightsAreSwitched;

                    ResetTrafficList();

                    AddAdditionalTrafficLightGroups();
                }
            }

            // Update the traffic lights
            foreach (TrafficLight traffic in this.allTrafficLights)
            {
                traffic.LightUpdate();
            }
        }

        /// <summary>
        /// Add traffic that can go forward.
        /// </summary>
        private void AddAdditionalTrafficLightGroups()
        {
            // A group is added only when it is not held red and none of the groups it cancels out
            // are active. Groups that pass this check become active in queue order.
            for (int i = 0; i < this.nextTrafficLightGroups.Count; i++)
            {
                TrafficLightGroup trafficGroup = nextTrafficLightGroups[i];

                if (!this.inactiveTrafficLightGroups.Contains(trafficGroup))
                {
                    // Make sure no other traffic is cancelled out.
                    bool add = true;
                    foreach (TrafficLightGroup cancelledOut in trafficGroup.CancelsOutTheseTrafficGroups)
                    {
                        if (this.activeTrafficLightGroups.Contains(cancelledOut))
                        {
                            add = false;
                            break;
                        }
                    }

                    if (add)
                    {
                        AddTrafficLightGroup(trafficGroup);
                    }
                }
            }

            // Granted groups leave the queue, and denied ones stay in it for the next switch.
            foreach (TrafficLightGroup group in this.activeTrafficLightGroups)
            {
                this.nextTrafficLightGroups.Remove(group);
            }

            ResetActiveStateOfTrafficGroups();
        }

        private void AddTrafficLightGroup(TrafficLightGroup theTrafficLightGroup)
        {
            this.activeTrafficLightGroups.Add(theTrafficLightGroup);
            // The groups are added without a duplicate check, so the same group can show up in the
            // inactive list more than once.
            foreach (TrafficLightGroup trafficGroup in theTrafficLightGroup.CancelsOutTheseTrafficGroups)
            {
                this.inactiveTrafficLightGroups.Add(trafficGroup);
            }
        }

        private void ResetTrafficList()
        {
            this.activeTrafficLightGroups = new List<TrafficLightGroup>();
            this.inactiveTrafficLightGroups = new List<TrafficLightGroup>();
        }

        /// <summary>
        /// Reset the state of the traffic lights, by using the lists created before.
        /// </summary>
        private void ResetActiveStateOfTrafficGroups()
        {
            // Inactive groups are set after active ones, so a group found in both lists ends up
            // not passable.
            foreach (TrafficLightGroup trafficLightGroup in this.activeTrafficLightGroups)
            {
                trafficLightGroup.Passable = true;
            }

            foreach (TrafficLightGroup trafficLightGroup in inactiveTrafficLightGroups)
            {
                trafficLightGroup.Passable = false;
            }

            foreach (TrafficLight traffic in this.allTrafficLights)
            {
                traffic.CheckIfTurnedOn();
            }
        }

        /// <summary>
        /// Subscriptions happen only when allTrafficLights was built before OnEnable runs. In
        /// Unity, Awake runs before OnEnable on the same object.
        /// </summary>
        private void OnEnable()
        {
            if (this.allTrafficLights != null)
            {
                foreach (TrafficLight traffic in this.allTrafficLights)
                {
                    traffic.TrafficLightCollisionEvent += HandleTrafficLightCollision;
                }
            }
        }

        private void OnDisable()
        {
            if (this.allTrafficLights != null)
            {
                foreach (TrafficLight traffic in this.allTrafficLights)
                {
                    traffic.TrafficLightCollisionEvent -= HandleTrafficLightCollision;
                }
            }
        }

        /// <summary>
        /// Handles the callback from a traffic light, and adds the traffic light to list of next light to be switched.
        /// </summary>
        /// <param name="theCollider"></param>
        /// <param name="theTrafficLight"></param>
        private void HandleTrafficLightCollision(Collider theCollider, TrafficLight theTrafficLight)
        {
            int length = theTrafficLight.TheGroupsIBelongTo.Count;
            if (length > 0)
            {
                TrafficLightGroup theTrafficLightGroup = theTrafficLight.TheGroupsIBelongTo[Random.Range(0, length)];
                if (!activeTrafficLightGroups.Contains(theTrafficLightGroup) && !nextTrafficLightGroups.Contains(theTrafficLightGroup))
                {
                    nextTrafficLightGroups.Add(theTrafficLightGroup);
                }
            }
        }
    }
}
