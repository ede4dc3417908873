/*
 * Drives a character's legacy Animation component through a small set of behaviours, each with a
 * serialized pool of clips from which one is picked at random. SwitchAnimation changes the
 * behaviour and plays a clip, falling back to a related behaviour when a pool is empty.
 * AnimatedPersonUpdate, called by the owner each frame, replays the clip when it ends or applies
 * the queued nextBehaviour. SitDown and SetToIdle place the character and clear the moving flag
 * that subclasses use for their own movement.
 */
using UnityEngine;

namespace Traffic
{

    public class AnimatedPerson : MonoBehaviour, IAnimateBehaviour
    {

        /// <summary>
        /// Behaviour to switch to when the current clip finishes; AnimatedPersonUpdate reads it
        /// only while nothing is playing, so setting it queues a change instead of cutting the
        /// running clip.
        /// </summary>
        public Behaviour nextBehaviour = Behaviour.Idle;

        protected PlayerVariables.PassengerSeat mySeat;
        public PlayerVariables.PassengerSeat MySeat
        {
            get
            {
                return mySeat;
            }
            set
            {
                mySeat = value;
            }
        }

        /// <summary>
        /// Cleared by SitDown and SetToIdle; Passenger only steps along its path while it is true.
        /// </summary>
        protected bool moving;
        /// <summary>
        /// Set by the first SitDown call, so later calls do nothing while it stays set.
        /// </summary>
        protected bool alreadySitting;

        protected Animation thisAnimation;
        protected Behaviour currentBehaviour;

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
        /// Pool sizes cached in Awake; zero means the pool is empty and SwitchAnimation takes the
        /// fallback behaviour.
        /// </summary>
        private int idleAnimationLength;
        private int walkAnimationLength;
        private int walkPanicAnimationLength;
        private int runAnimationLength;
        private int runPanicAnimationLength;
        private int sitDownAnimationLength;
        private int sitAnimationLength;

        /// <summary>
        /// Does nothing when the behaviour is already current, so repeated calls neither restart
        /// nor re-randomize the clip. It overwrites nextBehaviour, so a queued behaviour must be
        /// set after this call.
        /// </summary>
        public void SwitchAnimation(Behaviour newBehaviour)
        {
            if (currentBehaviour != newBehaviour)
            {
                currentBehaviour = newBehaviour;
                nextBehaviour = currentBehaviour;

                SwitchAnimation();
            }
        }

        /// <summary>
        /// Switch the animtion to the give behaviour.
        /// </summary>
        public void SwitchAnimation()
        {
            if (thisAnimation == null)
            {
                return;
            }

            AnimationClip animationToPlay = null;

            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to length-1. An empty pool recurses into a fallback: WalkPanic goes to Walk,
            // RunPanic to Run then Walk, SitDown to Sit then Idle, and Walk or Idle end in
            // NoBehaviour, which does not recurse, so every chain terminates.
            switch (currentBehaviour)
            {
                case Behaviour.NoBehaviour:
                    thisAnimation.Stop();
                    // No default clip is left, so the update's Play() keeps it stopped.
                    thisAnimation.clip = null;
                    break;

                case Behaviour.Idle:
                    if (idleAnimationLength > 0)
                    {
                        animationToPlay = idleAnimations[UnityEngine.Random.Range(0, idleAnimationLength)];
                    }
                    else
                    {
                        SwitchAnimation(Behaviour.NoBehaviour);
                    }
                    break;
                case Behaviour.Walk:
                    if (walkAnimationLength > 0)
                    {
                        animationToPlay = walkAnimations[UnityEngine.Random.Range(0, walkAnimationLength)];
                    }
                    else
                    {
                        SwitchAnimation(Behaviour.NoBehaviour);
                    }
                    break;

                case Behaviour.WalkPanic:
                    if (walkPanicAnimationLength > 0)
                    {
                        animationToPlay = walkPanicAnimations[UnityEngine.Random.Range(0, walkPanicAnimationLength)];
                    }
                    else
                    {
                        SwitchAnimation(Behaviour.Walk);
                    }
                    break;

                case Behaviour.Run:
                    if (runAnimationLength > 0)
                    {
                        animationToPlay = runAnimations[UnityEngine.Random.Range(0, runAnimationLength)];
                    }
                    else
                    {
                        SwitchAnimation(Behaviour.Walk);
                    }
                    break;

                case Behaviour.RunPanic:
                    if (runPanicAnimationLength > 0)
                    {
                        animationToPlay = runPanicAnimations[UnityEngine.Random.Range(0, runPanicAnimationLength)];
                    }
                    else
                    {
                        SwitchAnimation(Behaviour.Run);
                    }
                    break;
                case Behaviour.SitDown:
                    if (sitDownAnimationLength > 0)
                    {
                        animationToPlay = sitDownAnimations[UnityEngine.Random.Range(0, sitDownAnimationLength)];
                    }
                    else
                    {
                        SwitchAnimation(Behaviour.Sit);
                    }
                    break;
                case Behaviour.Sit:
                    if (sitAnimationLength > 0)
                    {
                        animationToPlay = sitAnimations[UnityEngine.Random.Range(0, sitAnimationLength)];
                    }
                    else
                    {
                        SwitchAnimation(Behaviour.Idle);
                    }
                    break;
            }

            // After a fallback the nested call has already set and played its clip, and this Stop
            // halts it. The clip stays assigned, so the next AnimatedPersonUpdate plays it again.
            if (thisAnimation != null)
            {
                thisAnimation.Stop();

                if (animationToPlay != null)
                {
                    thisAnimation.clip = animationToPlay;
                    thisAnimation.Play();
                }
            }
        }

        /// <summary>
        /// Caches the pool sizes and the Animation component on the same GameObject; Passenger's
        /// RequireComponent makes sure one exists there.
        /// </summary>
        protected virtual void Awake()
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

        /// <summary>
        /// Keeps the state of the character.
        /// </summary>
        public virtual void AnimatedPersonUpdate()
        {
            if (thisAnimation == null)
            {
                thisAnimation = gameObject.GetComponent<Animation>();
            }

            // When the clip has ended, a queued behaviour is applied first. Play() then starts the
            // default clip, which is either the newly chosen clip or the same one again, so clips
            // loop by being restarted here.
            if (!thisAnimation.isPlaying)
            {
                if (nextBehaviour != currentBehaviour)
                {
                    SwitchAnimation(nextBehaviour);
                }

                thisAnimation.Play();
            }
        }

        /// <summary>
        /// Make the character take a seat.
        /// </summary>
        /// <param name="firstSitDown">
        /// If it is the character's first seat.
        /// </param>
        public void SitDown(bool firstSitDown)
        {
            if (!alreadySitting)
            {
                alreadySitting = true;

                // Sit down on the chair.
                if (mySeat != null)
                {
                    // Parenting to the seat's anchor and zeroing the local position and rotation
                    // snaps the character onto the seat. Without a seat, the zeroing applies
                    // relative to its current parent.
                    this.transform.parent = mySeat.placeToSit;
                }

                this.transform.localPosition = Vector3.zero;
                this.transform.localEulerAngles = Vector3.zero;

                // On the first sit, the SitDown clip plays once. nextBehaviour is set to Sit after
                // SwitchAnimation, because that call overwrote it; when the clip ends,
                // AnimatedPersonUpdate switches to Sit. Called with false, it goes straight to
                // Sit.
                if (firstSitDown)
                {
                    // Sit down and wait for next sit down animation
                    SwitchAnimation(Behaviour.SitDown);
                    this.nextBehaviour = Behaviour.Sit;
                }
                else
                {
                    SwitchAnimation(Behaviour.Sit);
                }

                this.moving = false;
            }
        }

        /// <summary>
        /// Put the character in idle mode. Should be used after the character have been moved.
        /// </summary>
        public void SetToIdle()
        {
            SwitchAnimation(Behaviour.Idle);
            this.moving = false;
        }
    }
}
