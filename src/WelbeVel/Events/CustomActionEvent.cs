/*
 * UI action event with no data of its own.
 */
using UnityEngine;

namespace WelbeVel.Events
{
    public class CustomActionEvent : UIActionEvent
    {
        
    }
}
