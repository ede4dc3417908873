/*
 * Describes one selectable driver as a Unity asset: the AnimatedPerson prefab, its cost and an
 * Unlocked flag. InstantiateDriver clones the prefab's GameObject, and InstantiateDriverClass
 * returns the clone's AnimatedPerson. The save form is just "1" or "0", and loading treats
 * anything but the integer 1 as locked.
 */
using UnityEngine;
using System.Text;
using System;
using Traffic;

[Serializable]
public class DriverCustomization : ScriptableObject 
{
	[SerializeField]
	private AnimatedPerson driver;
	public AnimatedPerson Driver
	{
		get{ return driver;}
	}

	[SerializeField]
	private int driverCost;
	public int DriverCost
	{
		get{ return driverCost;}
	}
	public bool Unlocked;
	
	public AnimatedPerson InstantiateDriverClass()
	{
		return this.InstantiateDriver().GetComponent<AnimatedPerson>();
	}
	public GameObject InstantiateDriver()
	{
		return (GameObject)GameObject.Instantiate(this.driver.gameObject);
	}
	public string GetSaveString()
	{
		StringBuilder sB = new StringBuilder();
		
		
		sB.Append(boolToString(Unlocked));
		
		return sB.ToString();
	}
	private string boolToString(bool theBool)
	{
		return (theBool ? 1 : 0).ToString();
	}
	private bool stringToBool(string theString)
	{
		int temp = 0;
		
		if(int.TryParse(theString, out temp) && temp == 1)
		{
			return true;
		}
		return false; 
	}
	public void SetDataAccordingToSaveString(string saveString)
	{
		Unlocked = stringToBool(saveString);
	}
}
