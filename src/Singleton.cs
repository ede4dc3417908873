using UnityEngine;
using System;


/// <summary>
/// Generic MonoBehaviour singleton. Instance finds the object by its stored name, or creates one if
/// none is found.
/// </summary>
public class Singleton<S> : MonoBehaviour where S : Singleton<S>
{
  private static string singletonName = string.Empty;
  private static S instance;

  public static S Instance
  {
    get
    {
      if( instance == null )
      {
        FindSingleton();

        if( instance == null )
        {
          MakeSingleton();
        }
      }

      return instance;
    }
  }

	
	/// <summary>
	/// Returns the given name of the singleton for debug reasons.
	/// </summary>
	public static String SingletonName
	{
		get				{ return singletonName; }
	}


	/// <summary>
	/// Singleton management.
	/// </summary>
	protected virtual void Awake()
	{
		// A second copy of the same type destroys its own GameObject immediately, including its
		// other components.
		if( instance != null && instance != this )
		{
			DestroyImmediate( gameObject );
			return;
		}
		
		
		// singletonName is empty until some instance has registered or been created.
		GameObject oldSingleton = GameObject.Find( singletonName );
		
		if( oldSingleton != null && oldSingleton != this.gameObject && oldSingleton.GetComponent<S>() != null )
		{
			instance = oldSingleton.GetComponent<S>();
			
			DestroyImmediate( gameObject );
			return;
		}
		
		
		instance = this as S;
		singletonName = gameObject.name;
		
		// Keeps the whole root hierarchy alive, not just this object, so any parent persists
		// across scenes too.
		DontDestroyOnLoad( transform.root.gameObject );
	} // end Awake

	
	/// <summary>
	/// Searches for the singleton and sets is automatically as the instance.
	/// </summary>
	private static void FindSingleton()
	{
		// The lookup is by name only, so an unrelated object with the same name is used and may
		// not carry component S.
		GameObject singleton = GameObject.Find( singletonName );
		
		if( singleton != null )
		{
			instance = singleton.GetComponent<S>();
		}
	}
	
	
	/// <summary>
	/// Makes a gameobject for this singleton.
	///
	/// Make sure that the instance isn't already taken.
	/// </summary>
	private static void MakeSingleton()
	{
		GameObject singleton = new GameObject();
		
		if( singletonName == string.Empty )
		{
			// Used only when no name has been registered yet. Example: the name becomes
			// "SaveScore".
			singletonName = typeof( S ).ToString();
		}
		
		singleton.name = singletonName;
		
		// AddComponent runs Awake at once, and Awake registers this GameObject's name as
		// singletonName.
		instance = singleton.AddComponent<S>();
	}
}
