/*
 * Extends TrafficLight with groups of lamp renderers. While the light is closed, the groups are
 * lit one at a time and cycled at a fixed interval; when it opens, all of them turn off.
 * SwitchLights sets the pattern when passability changes, LightUpdate advances it on its timer,
 * and UpdateLights copies the lightsOn flags to the renderers. The trigger callbacks also register
 * cars in the zone with TrafficCar, which checks Passable to decide whether to stop.
 */
using System;
using UnityEngine;

namespace Traffic
{

    public class TrainTrafficLight : TrafficLight
    {
        [SerializeField]
        private TrafficLightGroup[] lightGroups;
        [SerializeField]
        private float timeTillNextLightGoesOn = 0.5f;
        private float baseTimeTillNextLightGoesOn = 0.5f;
        private int lightLength;
        /// <summary>
        /// One flag per lamp group, in the same order as lightGroups; currentOn is the index of the
        /// lit group.
        /// </summary>
        private bool[] lightsOn;
        private int currentOn;
        [SerializeField]
        private AudioClip bellSound;
        private int currentLight;

        protected override void Awake()
        {
            lightLength = lightGroups.Length;
            lightsOn = new bool[lightLength];

            this.baseTimeTillNextLightGoesOn = this.timeTillNextLightGoesOn;

            base.Awake();
        }

        public override void LightUpdate()
        {
            base.LightUpdate();

            // Counts down only while closed. Each expiry moves the lit group one step on, so with
            // the default interval two groups alternate every 0.5 s.
            if (!this.passable && timeTillNextLightGoesOn > 0)
            {
                timeTillNextLightGoesOn -= Time.deltaTime;

                if (timeTillNextLightGoesOn <= 0)
                {
                    timeTillNextLightGoesOn = this.baseTimeTillNextLightGoesOn;
                    SwitchLightsOn(1);
                    UpdateLights();
                }
            }
        }

        protected override void SwitchPassable(bool newPassable)
        {
            if (newPassable)
            {
                // Resetting the timer on opening makes the next closing wait a full interval
                // before its first step.
                timeTillNextLightGoesOn = this.baseTimeTillNextLightGoesOn;
            }

            base.SwitchPassable(newPassable);
        }

        protected override void SwitchLights()
        {
            if (!this.passable)
            {
                if (lightLength > 0)
                {
                    // Closing always starts the cycle from the first group.
                    currentOn = 0;
                    lightsOn[0] = true;

                    for (int i = 1; i < lightLength; i++)
                    {
                        lightsOn[i] = false;
                    }
                }
            }
            else
            {
                for (int i = 0; i < lightLength; i++)
                {
                    lightsOn[i] = false;
                }
            }

            UpdateLights();
        }

        private void SwitchLightsOn(int shift)
        {
            // Wraps in both directions: with 3 groups, currentOn 2 and shift 1 give 3, which wraps
            // to 0, and a negative result goes to the last group.
            currentOn += shift;

            if (currentOn < 0)
            {
                currentOn = lightLength - 1;
            }

            if (currentOn >= lightLength)
            {
                currentOn = 0;
            }

            SwitchLightsOn();
        }

        private void SwitchLightsOn()
        {
            for (int i = 0; i < lightLength; i++)
            {
                if (i == currentOn)
                {
                    lightsOn[i] = true;
                }
                else
                {
                    lightsOn[i] = false;
                }
            }
        }

        private void UpdateLights()
        {
            for (int i = 0; i < lightLength; i++)
            {
                bool on = lightsOn[i];
                foreach (MeshRenderer light in lightGroups[i].Lights)
                {
                    light.enabled = on;
                }
            }
        }

        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);

            // GetComponentInParent lets a collider on a child object of the car reach its
            // TrafficCar.
            TrafficCar car = other.GetComponentInParent<TrafficCar>();
            if (car != null)
            {
                car.EnteredTrafficLight(this);
            }
        }

        public override void OnTriggerExit(Collider other)
        {
            base.OnTriggerExit(other);

            TrafficCar car = other.GetComponentInParent<TrafficCar>();
            if (car != null)
            {
                car.LeftTrafficLight(this);
            }
        }

        /// <summary>
        /// Inside this class, TrafficLightGroup refers to this nested type, which only holds the
        /// renderers of one lamp group.
        /// </summary>
        [Serializable]
        private class TrafficLightGroup
        {
            [SerializeField]
            private MeshRenderer[] lights;

            public MeshRenderer[] Lights
            {
                get
                {
                    return lights;
                }
            }
        }
    }
}
