/*
 * Base type that groups gameplay events such as pause, restart and money changes.
 */
using UnityEngine;

namespace WelbeVel.Events
{
    public class GameEvent : BaseEvent
    {
        
    }
}
