/*
 * Plays a pedestrian's animations based on its movement state and its distance to the player's
 * car, on top of the waypoint walking done by TrafficClass. Each TrafficUpdate lets the base class
 * move first. It then restarts the clip when it has finished and applies a queued nextBehaviour
 * once the panic timer has run out. Otherwise it picks a behaviour again, in this priority: run in
 * panic, walk in panic, walk, idle. Changes go through SwitchAnimation(Behaviour), which draws a
 * random clip for the behaviour or falls back to a related behaviour when that clip array is
 * empty.
 */
using System;
using UnityEngine;

namespace Traffic
{
    [RequireComponent(typeof(Animation))]
    public class Pedestrian : TrafficClass, IAnimateBehaviour
    {
        /// <summary>
        /// Fetched in Start, and again in TrafficUpdate while still null; SwitchAnimation plays
        /// nothing while it is null.
        /// </summary>
        private Animation thisAnimation;
        private Behaviour currentBehaviour;

        [SerializeField]
        private AnimationClip[] idleAnimations;
        [SerializeField]
        private AnimationClip[] walkAnimations;
        [SerializeField]
        private AnimationClip[] walkPanicAnimations;
        [SerializeField]
        private AnimationClip[] runAnimations;
        [SerializeField]
        private AnimationClip[] runPanicAnimations;
        [SerializeField]
        private AnimationClip[] sitDownAnimations;
        [SerializeField]
        private AnimationClip[] sitAnimations;

        /// <summary>
        /// Array lengths cached in Start; a length of 0 makes SwitchAnimation use that behaviour's
        /// fallback instead of indexing an empty array.
        /// </summary>
        private int idleAnimationLength;
        private int walkAnimationLength;
        private int walkPanicAnimationLength;
        private int runAnimationLength;
        private int runPanicAnimationLength;
        private int sitDownAnimationLength;
        private int sitAnimationLength;

        /// <summary>
        /// Seconds during which CheckIfAnimationShouldBeSwitched is skipped and nextBehaviour is
        /// held back; only CheckIfRunAway sets it, to 2.
        /// </summary>
        private float animationTimer;

        /// <summary>
        /// Both radii are compared with &lt;=. With the defaults, a moving pedestrian 1.5 or closer
        /// runs in panic, one further than 1.5 and up to 3.5 walks in panic, and one beyond that
        /// walks normally.
        /// </summary>
        [SerializeField]
        private float dangerDistanceToWalkPanicly = 3.5f;
        [SerializeField]
        private float dangerDistanceToRunPanicly = 1.5f;

        private float distanceToPlayer = Mathf.Infinity;

        /// <summary>
        /// Next behaviour that will be executed, when the current animation has stopped playing
        /// </summary>
        public Behaviour nextBehaviour = Behaviour.Idle;

        // Current animation will be stopped, starts new animation.
        public void SwitchAnimation(Behaviour newBehaviour)
        {
            if (currentBehaviour != newBehaviour) // Only when it is actually changed
            {
                currentBehaviour = newBehaviour;
                // Keeps the pending behaviour equal to the new one, so TrafficUpdate does not
                // switch back to an older queued value when the clip ends.
                nextBehaviour = currentBehaviour;
                SwitchAnimation();
            }
        }

        // Current animation will be stopped, starts new animation.
        public void SwitchAnimation()
        {
            if (thisAnimation == null)
            {
                return;
            }
            AnimationClip clipToPlay = null;

            // An empty clip array sends the call on to a fallback: Idle and Walk go to
            // NoBehaviour, WalkPanic and Run to Walk, RunPanic to Run, SitDown to Sit, Sit to
            // Idle. Every chain ends at NoBehaviour at the latest, so the recursion stops, and
            // clipToPlay stays null in this call.
            switch (currentBehaviour) {
                case Behaviour.NoBehaviour: {
                        thisAnimation.Stop();
                        // No default clip is left, so the update's Play() keeps it stopped.
                        thisAnimation.clip = null;
                        break;
                    }
                case Behaviour.Idle: {
                        if (idleAnimationLength > 0)
                        {
                            // Random.Range with int arguments excludes the upper bound, so the
                            // index runs from 0 to length - 1; the same holds for each array
                            // below.
                            clipToPlay = idleAnimations[UnityEngine.Random.Range(0, idleAnimationLength)];
                        }
                        else
                        {
                            SwitchAnimation(Behaviour.NoBehaviour);
                        }
                        break;
                    }
                case Behaviour.Walk: {
                        if (walkAnimationLength > 0)
                        {
                            clipToPlay = walkAnimations[UnityEngine.Random.Range(0, walkAnimationLength)];
                        }
                        else
                        {
                            SwitchAnimation(Behaviour.NoBehaviour);
                        }
                        break;
                    }
                case Behaviour.WalkPanic: {
                        if (walkPanicAnimationLength > 0)
                        {
                            clipToPlay = walkPanicAnimations[UnityEngine.Random.Range(0, walkPanicAnimationLength)];
                        }
                        else
                        {
                            SwitchAnimation(Behaviour.Walk);
                        }
                        break;
                    }
                case Behaviour.Run: {
                        if (runAnimationLength > 0)
                        {
                            clipToPlay = runAnimations[UnityEngine.Random.Range(0, runAnimationLength)];
                        }
                        else
                        {
                            SwitchAnimation(Behaviour.Walk);
                        }
                        break;
                    }
                case Behaviour.RunPanic: {
                        if (runPanicAnimationLength > 0)
                        {
                            clipToPlay = runPanicAnimations[UnityEngine.Random.Range(0, runPanicAnimationLength)];
                        }
                        else
                        {
                            SwitchAnimation(Behaviour.Run);
                        }
                        break;
                    }
                case Behaviour.SitDown: {
                        if (sitDownAnimationLength > 0)
                        {
                            clipToPlay = sitDownAnimations[UnityEngine.Random.Range(0, sitDownAnimationLength)];
                        }
                        else
                        {
                            SwitchAnimation(Behaviour.Sit);
                        }
                        break;
                    }
                case Behaviour.Sit: {
                        if (sitAnimationLength > 0)
                        {
                            clipToPlay = sitAnimations[UnityEngine.Random.Range(0, sitAnimationLength)];
                        }
                        else
                        {
                            SwitchAnimation(Behaviour.Idle);
                        }
                        break;
                    }
            }

            if (thisAnimation != null)
            {
                thisAnimation.Stop();
                if (clipToPlay != null)
                {
                    thisAnimation.clip = clipToPlay;
                    thisAnimation.Play();
                }
            }
        }

        private void Start()
        {
            idleAnimationLength = idleAnimations.Length;
            walkAnimationLength = walkAnimations.Length;
            walkPanicAnimationLength = walkPanicAnimations.Length;
            runAnimationLength = runAnimations.Length;
            runPanicAnimationLength = runPanicAnimations.Length;
            sitDownAnimationLength = sitDownAnimations.Length;
            sitAnimationLength = sitAnimations.Length;

            thisAnimation = gameObject.GetComponent<Animation>();
        }

        public override void Initialize(WayPoint _startWayPoint, Transform _playerCar, TrafficManager _theTrafficManager)
        {
            // The flags are set before base.Initialize because TrafficClass picks the first line
            // there, and with pedestrian set it only accepts lines whose two ends both allow
            // pedestrians.
            pedestrian = true;
            car = false;
            train = false;

            base.Initialize(_startWayPoint, _playerCar, _theTrafficManager);
        }

        public override void TrafficUpdate()
        {
            base.TrafficUpdate();

            // Covers a call made before Start has cached the component.
            if (thisAnimation == null)
            {
                thisAnimation = gameObject.GetComponent<Animation>();
            }

            // When the clip has finished, a pending nextBehaviour that differs from the current
            // one is applied, but only after the panic timer has run out. Play then restarts the
            // current clip, which keeps it looping.
            if (!thisAnimation.isPlaying)
            {
                if (animationTimer <= 0f && nextBehaviour != currentBehaviour)
                {
                    SwitchAnimation(nextBehaviour);
                }
                thisAnimation.Play();
            }
            // No new behaviour is chosen while the timer runs; after RunPanic sets it to 2, about
            // two seconds of frames pass before distance and movement are checked again.
            if (animationTimer > 0f)
            {
                animationTimer -= Time.deltaTime;
            }
            else
            {
                CheckIfAnimationShouldBeSwitched();
            }
        }

        /// <summary>
        /// Measures the straight-line distance to the player's car, then runs the checks in
        /// priority order. The first check that matches ends the chain, so a pedestrian inside the
        /// run radius never reaches the walk-panic check.
        /// </summary>
        private void CheckIfAnimationShouldBeSwitched()
        {
            if (playerCar != null)
            {
                distanceToPlayer = Vector3.Distance(myTransform.position, playerCar.position);
            }
            else
            {
                distanceToPlayer = Mathf.Infinity;
            }

            if (!CheckIfRunAway())
            {
                if (!CheckIfWalkPanicly())
                {
                    if (!CheckIfSwitchToWalk())
                    {
                        CheckIfSwitchToIdle();
                    }
                }
            }
        }

        private bool CheckIfSwitchToIdle()
        {
            // Only a stopped pedestrian (move false) goes idle; the caller ignores the return
            // value.
            if (currentBehaviour != Behaviour.Idle && !move)
            {
                SwitchAnimation(Behaviour.Idle);

                return true;
            }
            return false;
        }

        private bool CheckIfSwitchToWalk()
        {
            // Any moving pedestrian outside both panic radii walks, and its speed goes back to the
            // base value after a panic run doubled it.
            if (move)
            {
                SwitchAnimation(Behaviour.Walk);
                movementSpeed = baseMovementSpeed;

                return true;
            }
            return false;
        }

        private bool CheckIfRunAway()
        {
            // A stopped pedestrian never panics, however close the player is. At 1.0 units with
            // the default 1.5 radius this matches: speed becomes twice baseMovementSpeed and the
            // 2-second timer holds the choice.
            if (move && distanceToPlayer <= dangerDistanceToRunPanicly)
            {
                SwitchAnimation(Behaviour.RunPanic);
                animationTimer = 2f;
                movementSpeed = baseMovementSpeed * 2f;

                return true;
            }
            return false;
        }

        private bool CheckIfWalkPanicly()
        {
            if (move && distanceToPlayer <= dangerDistanceToWalkPanicly)
            {
                SwitchAnimation(Behaviour.WalkPanic);
                movementSpeed = baseMovementSpeed;

                return true;
            }

            return false;
        }

        /// <summary>
        /// After the base marks the end, the manager is asked to drop this pedestrian. Since no
        /// group is given, it searches each group's list and hands the object back to the pool.
        /// </summary>
        public override void ReachedEnd()
        {
            base.ReachedEnd();

            if (theTrafficManager != null)
            {
                theTrafficManager.RemoveTraffic(this);
            }
        }
    }
}
