using WelbeVel.Events;

/// <summary>
/// Event for going through a green traffic light.
/// </summary>
public class ThroughGreenLightEvent : GameEvent
{
	
}
