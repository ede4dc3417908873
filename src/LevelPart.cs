/// <summary>
/// One stop of a level: what to do there, the time and money it gives, its parking spots and the
/// cars to load. LevelHandler counts TimeForThisLevelPart down on its copy of the level.
/// </summary>
[System.Serializable]
public class LevelPart
{
	public Level.ParkingType		parkingType;
	public float					TimeForThisLevelPart;
	/// <summary>
	/// Paid for each car loaded or unloaded in this part.
	/// </summary>
	public int						money;

	/// <summary>
	/// A ParkSpot part uses the first; in an unload part, spot i is for the i-th car taken off the truck.
	/// </summary>
	public ParkingSpotTrigger[]		carParkingSpot	= new ParkingSpotTrigger[0];
	public ParkingSpotTrigger		truckParkingSpot;
	/// <summary>
	/// The cars to drive onto the truck in a load part, in order.
	/// </summary>
	public RCCCarControllerV2[]		cars			= new RCCCarControllerV2[0];
}
