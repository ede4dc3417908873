using WelbeVel.Events;

/// <summary>
/// Event for going through a red traffic light.
/// </summary>
public class ThroughRedLightEvent : GameEvent
{
	
}
