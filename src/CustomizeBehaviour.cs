/*
 * Component on a car prefab that exposes the body and wheel renderers, material slot indices,
 * plate text meshes and roof accessory object that CarCustomization edits.
 */
using UnityEngine;

public class CustomizeBehaviour : MonoBehaviour 
{
	
	[SerializeField]
	private MeshRenderer body;
	public MeshRenderer Body
	{
		get{ return body;}
	}
	[SerializeField]
	private MeshRenderer[] wheels;
	public MeshRenderer[] Wheels
	{
		get{ return wheels;}
	}
	[SerializeField]
	private int bodyMaterialNumber = 1;
	public int BodyMaterialNumber
	{
		get{ return bodyMaterialNumber;}
	}
	[SerializeField]
	private int glassMaterialNumber = 1;
	public int GlassMaterialNumber
	{
		get{ return glassMaterialNumber;}
	}
	[SerializeField]
	private TextMesh[] licenseTexts;
	public TextMesh[] LicenseTexts
	{
		get{ return licenseTexts;}
	}
	
	/// <summary>
	/// Public because CarCustomization swaps in the new object.
	/// </summary>
	public GameObject RoofAccesory;
}
