/*
 * Root type for every event passed through EventSystem.
 */
using UnityEngine;

namespace WelbeVel.Events
{
    public class BaseEvent
    {

    }
}
