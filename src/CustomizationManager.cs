/*
 * Singleton that holds the driver and car asset lists, the selected index of each, and the current
 * driver and car. Initialize resolves the indices into those assets by direct array access, so an
 * out-of-range selection throws. The save form is "driverIndex@driverSaves@carIndex@carSaves",
 * where each list is joined by '-'; loading splits it the same way and hands the parts to the
 * assets in list order.
 */
using UnityEngine;
using System.Text;
using System;

public class CustomizationManager : Singleton<CustomizationManager> 
{
	private int selectedDriver;
	public int SelectedDriver
	{
		get{ return selectedDriver;}
		set{ selectedDriver = value;}
	}
	private DriverCustomization currentDriver;
	public DriverCustomization CurrentDriver
	{
		get{ return currentDriver;}
		set{ currentDriver = value;}
	}
	[SerializeField]
	private DriverCustomization[] drivers;
	public DriverCustomization[] Drivers
	{
		get{ return drivers;}
	}
	/// <summary>
	/// -5 marks the count as not yet cached; it is fixed at the first read.
	/// </summary>
	private int driverLength = -5;
	public int DriverLength
	{
		get 
		{ 
			if(driverLength < 0)
			{
				driverLength = drivers.Length;
			}
			return driverLength;
		}
	}
	
	private int selectedCar;
	public int SelectedCar
	{
		get{ return selectedCar;}
		set{ selectedCar = value;}
	}
	private CarCustomization currentCar;
	public CarCustomization CurrentCar
	{
		get{ return currentCar;}
		set{ currentCar = value;}
	}

	[SerializeField]
	private CarCustomization[] carData;
	public CarCustomization[] CarData
	{
		get{ return carData;}
	}
	private int carDataLength = -5;
	public int CarDataLength
	{
		get 
		{ 
			if(carDataLength < 0)
			{
				carDataLength = CarData.Length;
			}
			return carDataLength;
		}
	}

	/// <summary>
	/// The kind of customization picked in the garage.
	/// </summary>
	public enum TypeOfCustomization
	{
		None,
		Driver,
		Car,
		Paint,
		Decal,
		RoofAccesory,
		Wheels,
		Wheels_Color,
		Glass,
		Neon,
		LicensePlate,
		LicenPlateText
	}

	/// <summary>
	/// Loading only changes the indices, so call this afterwards to refresh CurrentCar and
	/// CurrentDriver.
	/// </summary>
	public void Initialize()
	{
		currentCar = CarData[this.selectedCar];
		currentDriver = Drivers[this.selectedDriver];
	}
	/// <summary>
	/// Example: driver 1 selected, two drivers unlocked and locked, car 0 selected, one locked car
	/// gives "1@1-0@0@", which splits back into four parts.
	/// </summary>
	public string GetCustomizationsSaveString()
	{
		StringBuilder sB = new StringBuilder();
		
		sB.Append(selectedDriver.ToString());
		sB.Append("@");
		
		sB.Append(GetDriverSaveString());
		sB.Append("@");
		
		sB.Append(selectedCar.ToString());
		sB.Append("@");
		
		sB.Append(GetCarSaveString());
		
		return sB.ToString();
	}
	public string GetDriverSaveString()
	{
		StringBuilder sB = new StringBuilder();
		
		for (int i = 0; i < DriverLength; i++) 
		{
			if(i != 0)
			{
				sB.Append("-");
			}
			sB.Append(Drivers[i].GetSaveString());
		}
		
		return sB.ToString();
	}
	public string GetCarSaveString()
	{
		StringBuilder sB = new StringBuilder();
		
		for (int i = 0; i < CarDataLength; i++) 
		{
			if(i != 0)
			{
				sB.Append("-");
			}
			sB.Append(CarData[i].GetSaveString());
		}
		
		return sB.ToString();
	}
	public void SetCustomizationsSaveData(string saveString)
	{
		string[] tempStrings = saveString.Split(new char[]{'@'});
		
		int length = tempStrings.Length;
		
		if(length == 4)
		{
			int temp = 0;
			
			// TryParse yields 0 on failure, so an unreadable index falls back to the first entry.
			int.TryParse(tempStrings[0], out temp);
			selectedDriver = temp;
			
			SetDriverSaveData(tempStrings[1]);
			
			int.TryParse(tempStrings[2], out temp);
			selectedCar = temp;
			
			SetCarSaveData(tempStrings[3]);
		}
		else
		{
			Debug.LogError("String Array was not 4, save string is: " + saveString);
		}
	}
	/// <summary>
	/// Parts beyond the list are ignored, and entries with no part keep their state.
	/// </summary>
	public void SetDriverSaveData(string saveString)
	{
		string[] tempStrings = saveString.Split(new char[]{'-'});
		
		for (int i = 0; i < tempStrings.Length; i++) 
		{
			if(i < DriverLength)
			{
				Drivers[i].SetDataAccordingToSaveString(tempStrings[i]);
			}
		}
	}
	public void SetCarSaveData(string saveString)
	{
		string[] tempStrings = saveString.Split(new char[]{'-'});
		
		for (int i = 0; i < tempStrings.Length; i++) 
		{
			if(i < CarDataLength)
			{
				CarData[i].SetDataAccordingToSaveString(tempStrings[i]);
			}
		}
	}
}
