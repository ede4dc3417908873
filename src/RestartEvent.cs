/*
 * Game event with no data. Its type alone tells listeners to restart the level.
 */
using WelbeVel.Events;

public class RestartEvent : GameEvent
{
    
}
