/*
 * UI action event that carries a settable toggle flag.
 */
using UnityEngine;

namespace WelbeVel.Events
{
    public class ToggleStateEvent : UIActionEvent
    {
        private bool toggle;

        public bool Toggle { get { return toggle; } set { toggle = value; } }
    }
}
