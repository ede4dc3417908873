using WelbeVel.Events;

/// <summary>
/// Raised when the car being driven has been loaded onto the truck.
/// </summary>
public class EnteredParkingSpotEvent : GameEvent
{

}
