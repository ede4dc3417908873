using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// A level prefab: its parts in the order they are played, its difficulty and the truck's spawn
/// point, plus the player's progress on it, which GetSaveData and SetData turn into text and back.
/// </summary>
public class Level : MonoBehaviour
{
	/// <summary>
	/// What the player does in a level part: load cars onto the truck, park in a spot, or unload
	/// the cars to their spots.
	/// </summary>
	public enum ParkingType { TruckLoadCars, ParkSpot, UnLoadcars }


	public List<LevelPart>	TheLevelParts	= new List<LevelPart>();
	public Difficulty		MyDifficulty;
	public Transform		spawnPoint;

	public bool				Unlocked		= false;
	public bool				Completed		= false;
	/// <summary>
	/// The best score reached on this level.
	/// </summary>
	public int				Score			= 0;


	/// <summary>
	/// "unlocked,completed,score" with the flags as 1 or 0, e.g. "1,0,120". LevelPack and
	/// GameManager split their strings on '|', '=', '#' and ':', so none of them may appear here.
	/// </summary>
	public string GetSaveData()
	{
		return ( Unlocked ? 1 : 0 ) + "," + ( Completed ? 1 : 0 ) + "," + Score;
	}


	/// <summary>
	/// Text without exactly three parts is skipped; a part that does not parse keeps its value,
	/// and any nonzero flag counts as true.
	/// </summary>
	public void SetData( string saveData )
	{
		string[] parts = saveData.Split( ',' );

		if( parts.Length == 3 )
		{
			int value = 0;

			if( int.TryParse( parts[0], out value ) )
			{
				Unlocked = value != 0;
			}

			if( int.TryParse( parts[1], out value ) )
			{
				Completed = value != 0;
			}

			if( int.TryParse( parts[2], out value ) )
			{
				Score = value;
			}
		}
	}
}
