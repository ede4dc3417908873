/*
 * UI value update event that carries the new float value.
 */
using UnityEngine;

namespace WelbeVel.Events
{
    public class UpDownValueEvent : UIUpdateValueEvent
    {
        private float newValue;

        public float NewValue { get { return newValue; } set { newValue = value; } }
    }
}
