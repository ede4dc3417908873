/*
 * Drives a road car on top of TrafficClass. Each TrafficUpdate it raycasts ahead for obstacles at
 * an interval and eases its speed toward a target, which drops to zero while any traffic light it
 * is inside is closed; then it lets the base class move it. Lights such as TrainTrafficLight
 * register and unregister through EnteredTrafficLight and LeftTrafficLight. A collision with a
 * player, truck or car stops it, and reaching the end of its route asks the TrafficManager to
 * remove it. Initialize resets this state so the car can be started again.
 */
using UnityEngine;
using System.Collections.Generic;
using WelbeVel.Events;

namespace Traffic
{

    public class TrafficCar : TrafficClass
    {
        [SerializeField]
        private float chanceOfHornSound = 0.5f;
        [SerializeField]
        private AudioClip hornSound;
        private AudioSource myAudioSource;

        private float targetSpeed;
        private TrafficLight currentStoppingForTrafficLight;
        private bool stoppingForLight;

        private float timeTillNextRayCast = 1f;
        private float baseTimeTillNextRayCast = 1f;
        private Rigidbody myRigidBody;
        /// <summary>
        /// Rate, in units per second squared, at which movementSpeed moves toward targetSpeed; a
        /// light stop replaces it with a computed deceleration.
        /// </summary>
        private float speedIncreasePerSecond = 25f;
        private float baseSpeedIncreasePerSecond = float.PositiveInfinity;
        private List<TrafficLight> currentTrafficLights = new List<TrafficLight>();

        public override void Initialize(WayPoint _startWayPoint, Transform _playerCar, TrafficManager _theTrafficManager)
        {
            // Same base-value scheme as movementSpeed: the first call records the rate, and later
            // calls restore it after a light stop changed it.
            if (this.firstInitialize)
            {
                this.baseSpeedIncreasePerSecond = speedIncreasePerSecond;
            }
            else
            {
                this.speedIncreasePerSecond = this.baseSpeedIncreasePerSecond;
            }

            // The flags must be set before base.Initialize, which picks the first line filtered by
            // AllowCars.
            this.car = true;
            this.pedestrian = false;
            this.train = false;
            base.Initialize(_startWayPoint, _playerCar, _theTrafficManager);
            // Read after base.Initialize has restored movementSpeed to its base value.
            this.targetSpeed = this.movementSpeed;
            this.stoppingForLight = false;
            this.currentStoppingForTrafficLight = null;
            this.currentTrafficLights.Clear();

            this.timeTillNextRayCast = baseTimeTillNextRayCast;

            this.myRigidBody = GetComponent<Rigidbody>();
            if (this.myRigidBody != null)
            {
                this.myRigidBody.velocity = Vector3.zero;
            }
        }

        public override void TrafficUpdate()
        {
            // The raycast runs once every baseTimeTillNextRayCast seconds rather than every frame.
            // After a collision the timer is set to 100000 seconds, which in effect halts the
            // checks.
            if (this.timeTillNextRayCast > 0)
            {
                this.timeTillNextRayCast -= Time.deltaTime;

                if (this.timeTillNextRayCast <= 0)
                {
                    this.timeTillNextRayCast = this.baseTimeTillNextRayCast;
                    CheckForObstacles();
                }
            }

            bool closedLightFound = false;
            // Any one closed light is enough to stop, and the first one found becomes the light to
            // stop for.
            foreach (TrafficLight trafficLight in this.currentTrafficLights)
            {
                if (!trafficLight.Passable)
                {
                    if (this.currentStoppingForTrafficLight != trafficLight)
                    {
                        this.currentStoppingForTrafficLight = trafficLight;
                    }

                    closedLightFound = true;
                    break;
                }
            }

            // The light is passable again.
            if (!closedLightFound)
            {
                // Only on the change from stopping to open are the target speed and rate restored,
                // so the car speeds back up at its normal rate.
                if (this.stoppingForLight)
                {
                    this.stoppingForLight = false;
                    this.currentStoppingForTrafficLight = null;
                    this.targetSpeed = this.baseMovementSpeed;
                    this.speedIncreasePerSecond = this.baseSpeedIncreasePerSecond;
                }
            }
            // stop at the traffic light.
            else
            {
                // The deceleration is computed once, when the stop begins; with no Border, the
                // current rate is kept.
                if (!this.stoppingForLight)
                {
                    this.stoppingForLight = true;
                    this.targetSpeed = 0;
                    if (this.currentStoppingForTrafficLight.Border != null)
                    {
                        // The deceleration is set so the car stops at the border: at half its speed
                        // on average it needs d / (speed * 0.5) seconds, so the rate is speed^2 / 2d.
                        // For example, speed 10 with a border 10 units away gives 5 per second.
                        this.speedIncreasePerSecond = this.movementSpeed / (Vector3.Distance(myTransform.position, this.currentStoppingForTrafficLight.Border.position) / (this.movementSpeed * 0.5f));
                    }
                }
            }

            // Moves movementSpeed toward targetSpeed without overshooting: speed 10, target 0,
            // rate 5 and a 0.1 s frame give 9.5.
            if (this.movementSpeed > this.targetSpeed)
            {
                this.movementSpeed -= this.speedIncreasePerSecond * Time.deltaTime;

                if (this.movementSpeed < this.targetSpeed)
                {
                    this.movementSpeed = this.targetSpeed;
                }
            }
            else if (this.movementSpeed < this.targetSpeed)
            {
                this.movementSpeed += this.speedIncreasePerSecond * Time.deltaTime;

                if (this.movementSpeed > this.targetSpeed)
                {
                    this.movementSpeed = this.targetSpeed;
                }
            }

            base.TrafficUpdate();
        }

        /// <summary>
        /// Raycasts to check for obstacles. If the obstables should make the car slow down or stop.
        /// </summary>
        /// <returns></returns>
        private bool CheckForObstacles()
        {
            if (this.myTransform == null || TrafficManager.Instance == null)
            {
                return false;
            }

            bool obstacleFound = false;
            RaycastHit objectHit;
            // The ray starts one unit above the car and is as long as the car's current speed in
            // units, so faster cars look further ahead.
            if (Physics.Raycast(this.myTransform.position + Vector3.up, this.myTransform.forward, out objectHit, this.movementSpeed, (int)TrafficManager.Instance.layerMask))
            {
                obstacleFound = true;

                if (!this.stoppingForLight)
                {
                    if (this.hornSound != null)
                    {
                        float value = UnityEngine.Random.Range(0f, 1f);
                        if (value <= chanceOfHornSound)
                        {
                            // The AudioSource is added on first use and reused for later horns.
                            if (this.myAudioSource == null)
                            {
                                myAudioSource = gameObject.AddComponent<AudioSource>();
                                myAudioSource.clip = hornSound;
                            }

                            Singleton<AudioManager>.Instance.PlaySound(myAudioSource, AudioManager.TypeOfSound.SoundEffect, UnityEngine.Random.Range(0.95f, 1.05f), 1f);
                        }
                    }
                }
            }

            // ResumeMoving runs only on the change from blocked to clear; after that, move records
            // whether the last raycast hit nothing.
            if (!this.move && !obstacleFound)
            {
                ResumeMoving();
            }

            this.move = !obstacleFound;

            return obstacleFound;
        }

        public void EnteredTrafficLight(TrafficLight theTrafficLight)
        {
            // Rejects duplicates, so a single Remove in LeftTrafficLight is enough.
            if (!this.currentTrafficLights.Contains(theTrafficLight))
            {
                this.currentTrafficLights.Add(theTrafficLight);
            }
        }

        public void LeftTrafficLight(TrafficLight theTrafficLight)
        {
            this.currentTrafficLights.Remove(theTrafficLight);
        }

        public override void ReachedEnd()
        {
            base.ReachedEnd();

            if (this.theTrafficManager != null)
            {
                this.theTrafficManager.RemoveTraffic(this, null);
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            // The event is raised only if the car was moving, so further hits while it is already
            // stopped do not raise it again.
            if (collision.collider.tag == "Player" || collision.collider.tag == "Truck" || collision.collider.tag == "Car")
            {
                if (this.move)
                {
                    EventSystem.Instance.Raise(new CausedTrafficAccident());
                }

                this.move = false;
                this.timeTillNextRayCast = 100000;
            }
        }
    }
}
