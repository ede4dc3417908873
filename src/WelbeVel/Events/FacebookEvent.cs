/*
 * Event type with no data, derived directly from BaseEvent.
 */
using UnityEngine;

namespace WelbeVel.Events
{
    public class FacebookEvent : BaseEvent {

    }
}
