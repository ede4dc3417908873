/*
 * Describes one purchasable car as a Unity asset: its cost, its prefab, and per-category option
 * lists for paint, decal, roof accessory, wheels, glass and neon, each entry holding a cost, an
 * asset and an Unlocked flag. InstantiateCar clones the prefab and stores the clone's
 * CustomizeBehaviour in a field that every Customize method writes through. Those methods apply
 * the chosen options to that behaviour's renderers, materials, text meshes and roof object, and
 * record the current selection. A car must therefore be instantiated before any Customize call,
 * and each new instantiation retargets them to the newest clone. GetSaveString and
 * SetDataAccordingToSaveString turn the unlock state into and out of eight '|'-separated sections.
 */
using UnityEngine;
using System.Text;

[System.Serializable]
public class CarCustomization : ScriptableObject 
{
	/// <summary>
	/// One paint option; the cost and colours are set in the inspector and read-only at runtime,
	/// while Unlocked is written by loading and, for paints, stored by GetPaintSaveString.
	/// </summary>
	[System.Serializable]
	public class CarPaintCustomization 
	{
		[SerializeField]
		private int paintCost;
		[SerializeField]
		private Color specularPaintColor;
		[SerializeField]
		private Color paintColor;

		public bool Unlocked;

		public int PaintCost
		{
			get{ return paintCost;}
		}
		public Color SpecularPaintColor
		{
			get{ return specularPaintColor;}
		}
		public Color PaintColor
		{
			get{ return paintColor;}
		}
	}

	[System.Serializable]
	public class DecalCustomization 
	{
		[SerializeField]
		private int decalCost;
		[SerializeField]
		private Texture decalTextures;

		public bool Unlocked;

		public int DecalCost
		{
			get{ return decalCost;}
		}
		public Texture DecalTexture
		{
			get{ return decalTextures;}
		}
	}

	[System.Serializable]
	public class RoofAccesoryCustomization 
	{
		[SerializeField]
		private int roofAccesoryCost;
		[SerializeField]
		private GameObject roofAccesoryObject;

		public bool Unlocked;

		public int RoofAccesoryCost
		{
			get{ return roofAccesoryCost;}
		}
		public GameObject RoofAccesoryObject
		{
			get{ return roofAccesoryObject;}
		}
	}

	[System.Serializable]
	public class WheelCustomization 
	{
		[SerializeField]
		private int wheelCost;
		[SerializeField]
		private GameObject wheelObject;

		public bool Unlocked;

		public int WheelCost
		{
			get{ return wheelCost;}
		}
		public GameObject WheelObject
		{
			get{ return wheelObject;}
		}
	}

	[System.Serializable]
	public class GlassCustomization 
	{
		[SerializeField]
		private int glassCost;
		[SerializeField]
		private Texture glassTexture;

		public bool Unlocked;

		public int GlassCost
		{
			get{ return glassCost;}
		}
		public Texture GlassTexture
		{
			get{ return glassTexture;}
		}
	}

	[System.Serializable]
	public class NeonCustomization 
	{
		[SerializeField]
		private int neonCost;
		[SerializeField]
		private Texture neonTexture;

		public bool Unlocked;

		public int NeonCost
		{
			get{ return neonCost;}
		}
		public Texture NeonTexture
		{
			get{ return neonTexture;}
		}
	}

	/// <summary>
	/// Asset-level data; the nested option classes follow the same layout of a private serialized
	/// cost and asset plus a public Unlocked flag.
	/// </summary>
	[SerializeField]
	private int carCost;
	[SerializeField]
	private RCCCarControllerV2 carPrefab;

	public int CarCost
	{
		get{ return carCost;}
	}
	public RCCCarControllerV2 CarPrefab
	{
		get{ return carPrefab;}
	}

	/// <summary>
	/// Set by InstantiateCar and cleared by Reset; every Customize method dereferences it, so they
	/// need an instantiated car first.
	/// </summary>
	private CustomizeBehaviour currentBehaviour;

	[SerializeField]
	private string nameOfTheCar;

	public bool Unlocked;
	public bool UnlockableByLikingFacebook;

	public string NameOfTheCar
	{
		get{ return nameOfTheCar;}
	}
	[SerializeField]
	private int licensePlateCost;
	public int LicensePlateCost
	{
		get{ return licensePlateCost;}
	}
	/// <summary>
	/// Compared in CustomizeLicensePlate so that unchanged text is not rewritten unless reset is
	/// true.
	/// </summary>
	private string currentLicensePlateText = string.Empty;
	[SerializeField]
	private CarPaintCustomization[] carPaints;
	/// <summary>
	/// Any negative value means the length is not cached yet; the first read of CarPaintLength
	/// stores carPaints.Length, and later resizes of the array are not picked up. The other -5
	/// length fields work the same way.
	/// </summary>
	private int carPaintLength = -5;
	public CarPaintCustomization[] CarPaints
	{
		get{ return carPaints;}
	}
	public int CarPaintLength
	{
		get 
		{ 
			if(carPaintLength < 0)
			{
				carPaintLength = carPaints.Length;
			}
			return carPaintLength;
		}
	}
	/// <summary>
	/// Index into carPaints of the last applied paint; SetPaintSaveData can also set it without
	/// applying anything.
	/// </summary>
	public int CurrentCarPaintIndex 
	{
		get;
		private set;
	}
	public CarPaintCustomization CurrentCarPaint 
	{
		get;
		private set;
	}
	[SerializeField]
	private DecalCustomization[] decals;
	private int decalsLength = -5;
	public DecalCustomization[] Decals
	{
		get{ return decals;}
	}
	public int DecalsLength
	{
		get 
		{ 
			if(decalsLength < 0)
			{
				decalsLength = decals.Length;
			}
			return decalsLength;
		}
	}
	public int CurrentDecalIndex 
	{
		get;
		private set;
	}
	public DecalCustomization CurrentDecal 
	{
		get;
		private set;
	}
	[SerializeField]
	private RoofAccesoryCustomization[] roofAccesories;
	private int roofAccesoriesLength = -5;
	public RoofAccesoryCustomization[] RoofAccesories
	{
		get{ return roofAccesories;}
	}
	public int RoofAccesoriesLength
	{
		get 
		{ 
			if(roofAccesoriesLength < 0)
			{
				roofAccesoriesLength = roofAccesories.Length;
			}
			return roofAccesoriesLength;
		}
	}
	public int CurrentRoofAccesoryIndex 
	{
		get;
		private set;
	}
	public RoofAccesoryCustomization CurrentRoofAccesory 
	{
		get;
		private set;
	}
	[SerializeField]
	private WheelCustomization[] wheels;
	private int wheelsLength = -5;
	public WheelCustomization[] Wheels
	{
		get{ return wheels;}
	}
	public int WheelsLength
	{
		get 
		{ 
			if(wheelsLength < 0)
			{
				wheelsLength = wheels.Length;
			}
			return wheelsLength;
		}
	}
	public int CurrentWheelIndex 
	{
		get;
		private set;
	}
	public WheelCustomization CurrentWheel 
	{
		get;
		private set;
	}
	[SerializeField]
	private int wheelColorCost;
	public int WheelColorCost
	{
		get{ return wheelColorCost;}
	}
	public Color CurrentWheelColor
	{
		get;
		private set;
	}
	[SerializeField]
	private GlassCustomization[] glasses;
	private int glassesLength = -5;
	public GlassCustomization[] Glasses
	{
		get{ return glasses;}
	}
	public int GlassesLength
	{
		get 
		{ 
			if(glassesLength < 0)
			{
				glassesLength = glasses.Length;
			}
			return glassesLength;
		}
	}
	public int CurrentGlassIndex 
	{
		get;
		private set;
	}
	public GlassCustomization CurrentGlass 
	{
		get;
		private set;
	}
	[SerializeField]
	private NeonCustomization[] neons;
	private int neonsLength = -5;
	public NeonCustomization[] Neons
	{
		get{ return neons;}
	}
	public int NeonsLength
	{
		get 
		{ 
			if(neonsLength < 0)
			{
				neonsLength = neons.Length;
			}
			return neonsLength;
		}
	}
	public int CurrentNeonIndex 
	{
		get;
		private set;
	}
	public NeonCustomization CurrentNeon 
	{
		get;
		private set;
	}
	/// <summary>
	/// Rebuilds a car from the recorded Current* selections and the stored plate text, returning
	/// its controller.
	/// </summary>
	public RCCCarControllerV2 QuickInstantiateCarController()
	{
		return InstantiateCarController(CurrentCarPaintIndex, CurrentDecalIndex, CurrentRoofAccesoryIndex, CurrentWheelIndex, CurrentWheelColor, CurrentWheelIndex, CurrentNeonIndex, currentLicensePlateText);
	}
	public RCCCarControllerV2 InstantiateCarController(int selectedPaint, int selectedDecal, int selectedRoofAccesory, int selectedWheel, Color wheelColor, int selectedGlass, int selectedNeon, string licensePlateText)
	{
		GameObject Car = InstantiateCar(selectedPaint, selectedDecal, selectedRoofAccesory, selectedWheel, wheelColor, selectedGlass, selectedNeon, licensePlateText);
		
		// The clone came from the controller's own GameObject, so it carries this component.
		return Car.GetComponent<RCCCarControllerV2>();
	}
	public GameObject QuickInstantiateCar()
	{
		return InstantiateCar(CurrentCarPaintIndex, CurrentDecalIndex, CurrentRoofAccesoryIndex, CurrentWheelIndex, CurrentWheelColor, CurrentWheelIndex, CurrentNeonIndex, currentLicensePlateText);
	}
	public GameObject InstantiateCar(int selectedPaint, int selectedDecal, int selectedRoofAccesory, int selectedWheel, Color wheelColor, int selectedGlass, int selectedNeon, string licensePlateText)
	{
		// Clones the whole prefab GameObject, not only the controller component.
		GameObject Car = (GameObject)GameObject.Instantiate(carPrefab.gameObject);
		
		// Must run before CustomizeCar, because every customization writes through
		// currentBehaviour.
		currentBehaviour = UtilityFunctions.ForceSafeComponent<CustomizeBehaviour>(Car);
		
		// reset is true so that each option is applied even when it matches the recorded
		// selection, since the fresh clone still shows the prefab's look.
		CustomizeCar(true, selectedPaint, selectedDecal, selectedRoofAccesory, selectedWheel, wheelColor, selectedGlass, selectedNeon, licensePlateText);
		
		return Car;
	}
	/// <summary>
	/// Reapplies paint, decal, roof accessory and wheels to the car in currentBehaviour; wheel
	/// colour and plate text are not touched here.
	/// </summary>
	public void SetToCurrentCustomization()
	{
		CustomizePaint(true, CurrentCarPaintIndex);
		CustomizeDecal(true, CurrentDecalIndex);
		CustomizeRoofAccesory(true, CurrentRoofAccesoryIndex);
		CustomizeWheels(true, CurrentWheelIndex);
	}
	public void CustomizeCar(bool reset, int selectedPaint, int selectedDecal, int selectedRoofAccesory, int selectedWheel, Color wheelColor, int selectedGlass, int selectedNeon, string licensePlateText)
	{
		CustomizePaint(reset, selectedPaint);
		
		CustomizeDecal(reset, selectedDecal);
		
		CustomizeRoofAccesory(reset, selectedRoofAccesory);
		
		CustomizeWheels(reset, selectedWheel);
		
		CustomizeColorWheels(reset, wheelColor);
		
		CustomizeLicensePlate(reset, licensePlateText);
	}
	/// <summary>
	/// An index outside the array is silently ignored. Without reset, picking the already-current
	/// entry does nothing; the comparison is by object reference.
	/// </summary>
	public void CustomizePaint(bool reset, int selectedPaint)
	{
		if(selectedPaint >= 0 && selectedPaint < CarPaintLength)
		{
			CarPaintCustomization customPaint = carPaints[selectedPaint];
			
			if(reset || (customPaint != CurrentCarPaint))
			{
				// Renderer.materials hands back per-renderer material instances, so the colour
				// change affects only this car, not the shared material asset.
				Material[] mat = currentBehaviour.Body.materials;
				
				// BodyMaterialNumber defaults to 1, so a body with a single material fails this
				// check, and neither the paint nor the recorded selection changes.
				if(currentBehaviour.BodyMaterialNumber >= 0 && currentBehaviour.BodyMaterialNumber < mat.Length)
				{
					Material paintMaterial = mat[currentBehaviour.BodyMaterialNumber];
					
					CurrentCarPaintIndex = selectedPaint;
					
					CurrentCarPaint = customPaint;
					
					// Writes the shader's "_Color" property; the specular colour is not applied
					// here.
					paintMaterial.SetColor("_Color", CurrentCarPaint.PaintColor);
				}
			}
		}
	}
	/// <summary>
	/// Same flow as CustomizePaint, but it writes a texture into the same body material slot.
	/// </summary>
	public void CustomizeDecal(bool reset, int selectedDecal)
	{
		if(selectedDecal >= 0 && selectedDecal < DecalsLength)
		{
			DecalCustomization customDecal = decals[selectedDecal];
			
			if(reset || (customDecal != CurrentDecal))
			{
				Material[] mat = currentBehaviour.Body.materials;
				
				if(currentBehaviour.BodyMaterialNumber >= 0 && currentBehaviour.BodyMaterialNumber < mat.Length)
				{
					Material decalMaterial = mat[currentBehaviour.BodyMaterialNumber];
					
					CurrentDecalIndex = selectedDecal;
					
					CurrentDecal = customDecal;
					
					// The body shader needs a "_DecalMap" property for this texture to show.
					decalMaterial.SetTexture("_DecalMap", CurrentDecal.DecalTexture);
				}
			}
		}
	}
	/// <summary>
	/// The selection is recorded before the swap, so when the car has no roof accessory object only
	/// the record changes.
	/// </summary>
	public void CustomizeRoofAccesory(bool reset, int selectedRoofAccesory)
	{
		if(selectedRoofAccesory >= 0 && selectedRoofAccesory < RoofAccesoriesLength)
		{
			RoofAccesoryCustomization roofAccesory = roofAccesories[selectedRoofAccesory];
			
			if(reset || (roofAccesory != CurrentRoofAccesory))
			{
				CurrentRoofAccesoryIndex = selectedRoofAccesory;
				
				CurrentRoofAccesory = roofAccesory;
				
				if(currentBehaviour.RoofAccesory != null)
				{
					GameObject oldRoofAccesory = currentBehaviour.RoofAccesory;
					
					GameObject newAccesory = null;
					
					// A null asset becomes an empty GameObject, which keeps a transform in the
					// slot for later swaps to copy.
					if(roofAccesory.RoofAccesoryObject == null)
					{
						newAccesory = new GameObject();
					}
					else
					{
						newAccesory = (GameObject)GameObject.Instantiate(roofAccesory.RoofAccesoryObject);
					}
					// Parent first, then local position, rotation and scale, so the new object
					// sits exactly where the old one did.
					newAccesory.transform.parent = oldRoofAccesory.transform.parent;
					
					newAccesory.transform.localPosition = oldRoofAccesory.transform.localPosition;
					newAccesory.transform.localEulerAngles = oldRoofAccesory.transform.localEulerAngles;
					newAccesory.transform.localScale = oldRoofAccesory.transform.localScale;
					
					currentBehaviour.RoofAccesory = newAccesory;
					
					// Destroy is deferred to the end of the frame; the behaviour already points at
					// the new object.
					GameObject.Destroy(oldRoofAccesory);
				}
			}
		}
	}
	/// <summary>
	/// Replaces every non-null wheel renderer with a fresh copy of the chosen wheel model, keeping
	/// each wheel's parent and local transform.
	/// </summary>
	public void CustomizeWheels(bool reset, int selectedWheel)
	{
		if(selectedWheel >= 0 && selectedWheel < WheelsLength)
		{
			WheelCustomization wheel = wheels[selectedWheel];
			
			if(reset || (wheel != CurrentWheel))
			{
				CurrentWheelIndex = selectedWheel;
				
				CurrentWheel = wheel;
				
				for(int i = currentBehaviour.Wheels.Length - 1; i >= 0; i--)
				{
					MeshRenderer tempWheel = currentBehaviour.Wheels[i];
					
					if(tempWheel != null)
					{
						GameObject oldWheel = tempWheel.gameObject;
						
						GameObject newWheel = null;
						
						if(CurrentWheel.WheelObject == null)
						{
							newWheel = new GameObject();
						}
						else
						{
							newWheel = (GameObject)GameObject.Instantiate(CurrentWheel.WheelObject);
						}
						newWheel.transform.parent = oldWheel.transform.parent;
						
						newWheel.transform.localPosition = oldWheel.transform.localPosition;
						newWheel.transform.localEulerAngles = oldWheel.transform.localEulerAngles;
						newWheel.transform.localScale = oldWheel.transform.localScale;
						
						// If the new root has no MeshRenderer, as with the empty placeholder, the
						// slot becomes null, and the null checks here and in CustomizeColorWheels
						// skip it from then on.
						MeshRenderer newRend = newWheel.GetComponent<MeshRenderer>();
						
						currentBehaviour.Wheels[i] = newRend;
						
						GameObject.Destroy(oldWheel);
					}
				}
			}
		}
	}
	/// <summary>
	/// Tints every material of every wheel renderer through Material.color, i.e. the "_Color"
	/// property.
	/// </summary>
	public void CustomizeColorWheels(bool reset, Color wheelcolor)
	{
		if(reset || wheelcolor != CurrentWheelColor)
		{
			CurrentWheelColor = wheelcolor;
			
			foreach (MeshRenderer item in currentBehaviour.Wheels) 
			{
				if(item != null)
				{
					foreach (Material mat in item.materials) 
					{
						mat.color = CurrentWheelColor;
					}
				}
			}
		}
	}
	/// <summary>
	/// Writes the same text into every non-null plate TextMesh on the car.
	/// </summary>
	public void CustomizeLicensePlate(bool reset, string licensePlateText)
	{
		if(reset || currentLicensePlateText != licensePlateText)
		{
			currentLicensePlateText = licensePlateText;
			
			foreach (TextMesh textMesh in currentBehaviour.LicenseTexts) 
			{
				if(textMesh != null)
				{
					textMesh.text = licensePlateText;
				}
			}
		}
	}
	/// <summary>
	/// Destroys the instantiated car and clears the recorded option objects, setting wheel colour
	/// back to white. The index properties keep their values, so QuickInstantiateCar after Reset
	/// rebuilds with the previous indices.
	/// </summary>
	public void Reset()
	{
		if(currentBehaviour != null)
		{
			GameObject.Destroy(currentBehaviour.gameObject);
			
			currentBehaviour = null;
		}
		
		currentLicensePlateText = string.Empty;
		CurrentCarPaint = null;
		CurrentDecal = null;
		CurrentWheel = null;
		CurrentWheelColor = Color.white;
		CurrentGlass = null;
		CurrentNeon = null;
	}

	/// <summary>
	/// A locked car yields an empty string, which SetDataAccordingToSaveString leaves alone. An
	/// unlocked car yields eight sections in the order the loader reads them. Example: three
	/// paints, current index 2, flags true, false, true gives "|2&gt;1&gt;0&gt;1||||||", with seven
	/// separators.
	/// </summary>
	public string GetSaveString()
	{
		if(Unlocked)
		{
			StringBuilder sB = new StringBuilder();
			
			sB.Append(GetLicensePlateSaveString());
			sB.Append("|");
			
			sB.Append(GetPaintSaveString());
			sB.Append("|");
			
			sB.Append(GetDecalSaveString());
			sB.Append("|");
			
			sB.Append(GetRoofAccesorySaveString());
			sB.Append("|");
			
			sB.Append(GetWheelSaveString());
			sB.Append("|");
			
			sB.Append(GetWheelColorSaveString());
			sB.Append("|");
			
			sB.Append(GetGlassSaveString());
			sB.Append("|");
			
			sB.Append(GetNeonSaveString());
			
			return sB.ToString();
		}
		return string.Empty;
	}
	/// <summary>
	/// Encodes true as "1" and false as "0".
	/// </summary>
	private string boolToString(bool theBool)
	{
		return (theBool ? 1 : 0).ToString();
	}
	/// <summary>
	/// Only text that parses as the integer 1 gives true; empty, unparseable or any other number
	/// gives false.
	/// </summary>
	private bool stringToBool(string theString)
	{
		int temp = 0;
		
		if(int.TryParse(theString, out temp) && temp == 1)
		{
			return true;
		}
		return false; 
	}
	private string GetLicensePlateSaveString()
	{
		StringBuilder sB = new StringBuilder();
		
		return sB.ToString();
	}
	/// <summary>
	/// The current index is written once, before the first flag, and each paint then adds "&gt;"
	/// and its flag. With no paints the section is empty and the index is not written.
	/// </summary>
	private string GetPaintSaveString()
	{
		StringBuilder sB = new StringBuilder();
		
		for (int i = 0; i < CarPaintLength; i++) 
		{
			if(i == 0)
			{
				sB.Append(CurrentCarPaintIndex);
			}
			sB.Append(">");
			
			sB.Append(boolToString(CarPaints[i].Unlocked));
		}
		return sB.ToString();
	}
	private string GetDecalSaveString()
	{
		StringBuilder sB = new StringBuilder();
		
		return sB.ToString();
	}
	private string GetRoofAccesorySaveString()
	{
		StringBuilder sB = new StringBuilder();
		
		return sB.ToString();
	}
	private string GetWheelSaveString()
	{
		StringBuilder sB = new StringBuilder();
		
		return sB.ToString();
	}
	private string GetWheelColorSaveString()
	{
		StringBuilder sB = new StringBuilder();
		
		return sB.ToString();
	}
	private string GetGlassSaveString()
	{
		StringBuilder sB = new StringBuilder();
		
		return sB.ToString();
	}
	private string GetNeonSaveString()
	{
		StringBuilder sB = new StringBuilder();
		
		return sB.ToString();
	}
	/// <summary>
	/// Any non-empty string marks the car unlocked, even when the section count check below fails.
	/// An empty string changes nothing.
	/// </summary>
	public void SetDataAccordingToSaveString(string saveString)
	{
		if(saveString != string.Empty)
		{
			Unlocked = true;
			
			string[] tempStrings = saveString.Split(new char[]{'|'});
			
			int i = tempStrings.Length;
			
			// Exactly eight sections are required; otherwise the error is logged and no option
			// data is loaded.
			if(i == 8)
			{
				SetLicensePlateSaveData(tempStrings[0]);
				
				SetPaintSaveData(tempStrings[1]);
				
				SetDecalSaveData(tempStrings[2]);
				
				SetRoofAccesorySaveData(tempStrings[3]);
				
				SetWheelSaveData(tempStrings[4]);
				
				SetWheelColorSaveData(tempStrings[5]);
				
				SetGlassSaveData(tempStrings[6]);
				
				SetNeonSaveData(tempStrings[7]);
			}
			else
			{
				Debug.LogError("String Array was not 8, save string is: " + saveString);
			}
		}
	}
	private void SetLicensePlateSaveData(string saveString)
	{
	}
	/// <summary>
	/// The first part is the current paint index, and a failed parse gives 0. Part i sets the flag
	/// of paint i-1; parts beyond the array are ignored, and paints with no part keep their flag.
	/// Example: "2&gt;1&gt;0" with three paints sets index 2, unlocks paint 0, locks paint 1 and
	/// leaves paint 2 as it was.
	/// </summary>
	private void SetPaintSaveData(string saveString)
	{
		string[] tempStrings = saveString.Split(new char[]{'>'});
		
		int length = tempStrings.Length;
		
		if(length > 0)
		{
			int carPaintsLength = CarPaints.Length;
			
			int paintIndex = 0;
			
			int.TryParse(tempStrings[0], out paintIndex);
			
			// Stored without a range check and without repainting; CurrentCarPaint is not updated
			// until CustomizePaint runs with this index.
			CurrentCarPaintIndex = paintIndex;
			
			for (int i = 1; i < length; i++) 
			{
				int indice = i - 1;
				
				if(indice < carPaintsLength)
				{
					CarPaints[indice].Unlocked = stringToBool(tempStrings[i]);
				}
			}
		}
		else
		{
			Debug.LogError("String Array was not higher than 0, save string is: " + saveString);
		}
	}
	private void SetDecalSaveData(string saveString)
	{
		
	}
	private void SetRoofAccesorySaveData(string saveString)
	{
		
	}
	private void SetWheelSaveData(string saveString)
	{
		
	}
	private void SetWheelColorSaveData(string saveString)
	{
		
	}
	private void SetGlassSaveData(string saveString)
	{
		
	}
	private void SetNeonSaveData(string saveString)
	{
		
	}
}
