/*
 * A traffic light that shows its green renderers while Passable and its red ones otherwise,
 * skipping null entries. Its trigger handlers run the base logic first, for the collision event
 * and player counting. They then tell any TrafficCar among the collider's parents that it entered
 * or left this light.
 */
using UnityEngine;

namespace Traffic
{
    public class RoadTrafficLight : TrafficLight
    {
        [SerializeField]
        private MeshRenderer[] 		greenLights;
        [SerializeField]
        private MeshRenderer[] 		redLights;
        
        
        
        /// <summary>
        /// Called from the base Awake and whenever Passable changes, so the initial passable state
        /// shows green.
        /// </summary>
        protected override void SwitchLights()
        {
            foreach (MeshRenderer meshRenderer in greenLights)
            {
                if (meshRenderer != null)
                    meshRenderer.enabled = Passable;
            }
            
            foreach (MeshRenderer meshRenderer in redLights)
            {
                if (meshRenderer != null)
                    meshRenderer.enabled = !Passable;
            }
        }
        
        public override void OnTriggerEnter(Collider other)
        {
            base.OnTriggerEnter(other);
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
    }
}
