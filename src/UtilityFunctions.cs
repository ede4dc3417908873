using UnityEngine;
using System.Collections.Generic;
using Bus_UI;


/// <summary>
/// This class handles all little functions thar are used all over the game. It's just a collection. 
/// </summary>
public class UtilityFunctions 
{

	/// <summary>
	/// This function will set a boolean variable to true if SetToActivity says Active. Or set boolean variable to false if SetToActvity says Inactive. Or toggle the boolean variable if SetToActivity says Toggle.
	/// </summary>
	public static void SetActivityToBool( SetToActivity activity, ref bool boolToChange )
	{
		switch( activity )
		{
		case SetToActivity.Active:
			boolToChange = true;
			break;
			
		case SetToActivity.Inactive:
			boolToChange = false;
			break;
			
		case SetToActivity.Toggle:
			boolToChange = !boolToChange;
			break;
		}
	}


	/// <summary>
	/// Is F1 bigger than F2?
	/// </summary>
	public static bool IsBigger( float f1, float f2 )
	{
		if( f1 > f2 )
		{
			return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Is F1 smalled then F2?
	/// </summary>
	public static bool IsSmaller( float f1, float f2 )
	{
		if( f1 < f2 )
		{
			return true;
		}
		
		return false;
	}


	/// <summary>
	/// Does a float roughly match another.
	/// </summary>
	public static bool RoughlyEqual( float f1, float f2, float margin = 1.5f )
	{
		return ( Mathf.Abs( f1 - f2 ) < margin );
	}


	/// <summary>
	/// Does a vector3 roughly matcha nother.
	/// </summary>
	public static bool RoughlyEqual( Vector3 v1, Vector3 v2, float margin = 1.5f, int amountOfValuesMatch = 3 )
	{
		int totalValuesMatch = 0;

		if( RoughlyEqual( v1.x, v2.x, margin ) )
		{
			totalValuesMatch++;
		}
		if( RoughlyEqual( v1.y, v2.y, margin ) )
		{
			totalValuesMatch++;
		}
		if( RoughlyEqual( v1.z, v2.z, margin ) )
		{
			totalValuesMatch++;
		}

		if( totalValuesMatch >= amountOfValuesMatch )
		{
			return true;
		}

		return false;
	}


	/// <summary>
	/// Does a vector3, which indicates rotations, roughly match another.
	/// </summary>
	public static bool RoughlyEqualRotations( Vector3 v1, Vector3 v2, float margin = 45f, bool matchX = true, bool matchY = true, bool matchZ = true )
	{
		if( matchX )
		{
			if( RoughlyEqualRotation( v1.x, v2.x, margin ) == false )
			{
				return false;
			}
		}
		if( matchY )
		{
			if( RoughlyEqualRotation( v1.y, v2.y, margin ) == false )
			{
				return false;
			}
		}
		if( matchZ )
		{
			if( RoughlyEqualRotation( v1.z, v2.z, margin ) == false )
			{
				return false;
			}
		}
		
		return true;
	}


	/// <summary>
	/// Does a float, which indicates rotation, roughly match another.
	/// </summary>
	public static bool RoughlyEqualRotation( float f1, float f2, float margin = 45f )
	{
		// Angles are expected in 0..360. Example: f1 = 10 and margin = 45 give the range -35..55.
		// The negative bound wraps to 325, so 350 matches.
		float minimum	= f1 - margin;
		float maximum	= f1 + margin; 

		if( f2 >= minimum && f2 <= maximum )
		{
			return true;
		}
		else if( minimum < 0f )
		{
			minimum += 360f;
			// Without brackets, && binds before ||, so this reads as (0..maximum) or (>= minimum).
			if( f2 >= 0f && f2 <= maximum || f2 >= minimum)
			{
				return true;
			}
		}
		else if( maximum > 360f )
		{
			maximum -= 360f;
			if( f2 >= minimum && f2 < 360f || f2 <= maximum )
			{
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// Are we currently in game?
	/// </summary>
	public static bool IsInGame()
	{
		// Every scene that is not one of these four menu scenes counts as in game, including any
		// new menu scene.
		if( Application.loadedLevel != Constants.CUSTOMIZE_MENU_SCENE_NUMBER && Application.loadedLevel != Constants.LEVEL_SELECTION_SCENE_NUMBER && Application.loadedLevel != Constants.MENU_SCREEN_SCENE_NUMBER && Application.loadedLevel != Constants.SHOP_SCENE_NUMBER )
		{
			return true;
		}
		
		return false;
	}


	/// <summary>
	/// Secure gameobject find. Also shows the name of the not found gameobject in debug.
	/// </summary>
	public static GameObject SecureGameObjectFind( string name )
	{
		GameObject returnGameObject = GameObject.Find( name );

		if( returnGameObject == null )
		{
			Debug.LogError( "The Gameobject: " + name + " was not found. It could be missing in the scene or set inactive." );
		}

		return returnGameObject;
	}


	/// <summary>
	/// Secure transform find. Also shows the name of the parent and the given name in debug.
	/// </summary>
	public static Transform SecureTransformFind( string name, Transform parent )
	{
		Transform returnTransform = null;

		if( parent != null )
		{	
			// Transform.Find searches only by direct child name or by path, not through all
			// descendants. A null parent returns null without logging.
			returnTransform = parent.Find( name );

			if( returnTransform == null )
			{
				Debug.LogError( "The transform: " + parent + " doesn't have a child named: " + name + " or the child is placed inactive." );
			}
		}

		return returnTransform;
	}


	/// <summary>
	/// Get component from gameobject and if non existing show a debug error.
	/// </summary>
	public static C GetSafeComponent<C>( GameObject parent ) where C : Component
	{
		// parent must not be null, or GetComponent throws.
		C returnComponent = parent.GetComponent<C>();

		if( returnComponent == null )
		{
			Debug.LogError( "Expected to find component of type " + typeof(C) + " but found none", parent );
		}
		
		return returnComponent;
	}
	
	
	/// <summary>
	/// Get component from gameobject and if non existing create one.
	/// </summary>
	public static C ForceComponent<C>( GameObject parent ) where C : Component
	{
		C returnComponent = parent.GetComponent<C>();
		
		if( returnComponent == null )
		{
			returnComponent = parent.AddComponent<C>();
		}
		
		return returnComponent;
	}
	
	
	/// <summary>
	/// Get component from gameobject and show a debug error if non existing. In that case create one.
	/// </summary>
	public static C ForceSafeComponent<C>( GameObject parent ) where C : Component
	{
		// Logs an error and then still adds the component, so a caller always gets a non-null
		// result.
		C returnComponent = GetSafeComponent<C>( parent );
		
		if( returnComponent == null )
		{
			returnComponent = parent.AddComponent<C>();
		}
		
		return returnComponent;
	}
	

	/// <summary>
	/// Force gameobject find. If it doesn't exist a new gameobject is made with this name.
	/// </summary>
	public static GameObject ForceGameObject( string name )
	{
		GameObject returnGameObject = GameObject.Find( name );
		
		if( returnGameObject == null )
		{
			returnGameObject	= new GameObject();
			returnGameObject.name = name;
		}
		
		return returnGameObject;
	}
	

	/// <summary>
	/// Set Gameobject active safely.
	/// </summary>
	public static void ChangeActiveState( GameObject _gameObject, bool activity )
	{
		if( _gameObject != null )
		{
			if( _gameObject.activeSelf != activity )
			{
				_gameObject.SetActive( activity );
			}
		}
	}


	public static void SetLayerRecursively( GameObject _gameObject, int layer )
	{
		if( _gameObject == null )
		{
			return;
		}

		_gameObject.layer = layer;
		
		foreach( Transform child in _gameObject.transform )
		{
			// Transform implements IEnumerable, so this visits only direct children. The recursion
			// reaches deeper levels.
			SetLayerRecursively( child, layer );
		}
	}


	public static void SetLayerRecursively( Transform _transform, int layer )
	{
		if( _transform == null )
		{
			return;
		}
		
		_transform.gameObject.layer = layer;

		foreach( Transform child in _transform )
		{
			SetLayerRecursively( child, layer );
		}
	}


	/// <summary>
	/// Calculates the new selected id for a list. Using 2 simple integers. 
	/// By setting the StopAtEnd bool you can control if the id stops at the end or it returns to the beginning.
	/// newIndex = the wanted new index or the value to add or subtract to the current index.
	/// addToCurrentIndex = when you set this bool to false it calculates the new index on its own value.
	/// 		when you set it to true, with the currentIndex, it calculates the new selected index on that value.
	/// currentIndex = only used when calculating with using the addToCurrentIndex bool setting. 
	/// min and max is the range of the List.
	/// </summary>
	public static int CalculateSelectedId( int newIndex, bool stopAtEnd, int min, int max, bool addToCurrentIndex = false, int currentIndex = 0 )
	{
		int returnId;

		if( addToCurrentIndex )
		{
			returnId = currentIndex + newIndex;
		}
		else
		{
			returnId = newIndex;
		}

		// With max <= 0 the value is returned unchanged and unclamped.
		if( max > 0 ) // To prevent endless loops when wrapping around.
		{
			if( stopAtEnd )
			{
				// Clamps to min..max-1. Example: min = 0, max = 5, id 7 gives 4, and id -2 gives
				// 0.
				if( returnId >= max )
				{
					returnId = max - 1;
				}
				
				if( returnId < min )
				{
					returnId = min;
				}
			}
			else
			{
				// Wraps by whole steps of max. Example: max = 5, id 7 gives 2, and id -1 gives 4.
				// With min > 0 the result can fall outside min..max-1.
				for(; returnId >= max; returnId -= max )
				{}
				
				for(; returnId < min; returnId += max )
				{}
			}
		}

		return returnId;
	}

} // UtilityFunctions
