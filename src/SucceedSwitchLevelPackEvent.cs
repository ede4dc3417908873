/*
 * Game event that carries the LevelPack a switch landed on.
 */
using UnityEngine;
using WelbeVel.Events;

public class SucceedSwitchLevelPackEvent : GameEvent
{
    public LevelPack SwitchedLevelPack;
    public SucceedSwitchLevelPackEvent(LevelPack _switchedLevelPack)
    {
        SwitchedLevelPack = _switchedLevelPack;
    }
}
