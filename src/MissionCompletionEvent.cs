/*
 * Game event that carries the mission whose completion state changed.
 */
using WelbeVel.Events;

public class MissionCompletionEvent : GameEvent
{
    public Mission TheMission;
    public MissionCompletionEvent(Mission _theMission)
    {
        TheMission = _theMission;
    }
}
