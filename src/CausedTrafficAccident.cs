using UnityEngine;
using WelbeVel.Events;

/// <summary>
/// This event is raised when a player causes a traffic accident.
/// <para></para>
/// A player causes a traffic accident when they hit another car while the other car is not stationary.
/// </summary>
public class CausedTrafficAccident : GameEvent
{
	
}
