/*
 * Keeps pools of traffic objects keyed by the name of their prefab's GameObject, so objects are
 * reused instead of instantiated each time. MakeTraffic finds or creates the list for that name
 * and reactivates the first inactive entry. If there is none, it instantiates a copy under this
 * manager and adds it to the list. RemoveTraffic only deactivates an object, leaving it in its
 * list for MakeTraffic to pick up again, and every level load deactivates all pooled objects.
 */
using UnityEngine;
using System.Collections.Generic;
using Traffic;



public class PrefabPoolManager : Singleton<PrefabPoolManager> 
{

  #region Variables



	private Dictionary<string, List< TrafficClass>>	trafficPool	= new Dictionary<string, List<TrafficClass>>();


  #endregion Variables




  #region Methods



	/// <summary>
	/// Makes the prefab. If possible from the Pool. If not, it instantiates a new one.
	/// </summary>
	public TrafficClass MakeTraffic( TrafficClass prefab )
	{
		if( prefab == null )
		{
			Debug.LogWarning( "Tried to make a traffic car with a null argument." );
			return null;
		}


		string thePrefabName	= prefab.gameObject.name;
		TrafficClass instance	= null;

		// Prefabs with the same name share one list.
		if( !trafficPool.ContainsKey( thePrefabName ) ) 
		{
			List< TrafficClass>		emptyTrafficList = new List<TrafficClass>();
			trafficPool.Add( thePrefabName, emptyTrafficList );
		}

		List< TrafficClass>	trafficList = trafficPool[ thePrefabName ];

		foreach( TrafficClass currentTraffic in trafficList )
		{
			// An inactive object counts as free, and active ones are in use.
			if( currentTraffic.gameObject.activeSelf == false ) 
			{
				currentTraffic.gameObject.SetActive( true );
				
				instance = currentTraffic;

				break;
			}
		}
		
		if( instance == null )
		{
			GameObject newInstance = Instantiate<GameObject>( prefab.gameObject );
			newInstance.name = prefab.name;
			// Singleton.Awake keeps this manager's root across scene loads, so parenting the copy
			// here keeps it alive for reuse in later levels.
			newInstance.transform.parent = this.transform;
			
			instance = newInstance.GetComponent<TrafficClass>();
			
			trafficList.Add( instance );
		}

		return instance;
	} // end MakeTraffic


	/// <summary>
	/// After the traffic is not needed anymore, it's set inactive and saved for future use.
	/// </summary>
	public void RemoveTraffic( TrafficClass existingTraffic ) 
	{
		if( existingTraffic == null )
		{
			return;
		}


		if( existingTraffic.gameObject.activeSelf == true ) 
		{
			existingTraffic.gameObject.SetActive( false );
		}
	} // end RemoveTraffic


	public void SetAllPrefabsInactive()
	{
		foreach( KeyValuePair<string, List<TrafficClass>> pair in trafficPool )
		{
			foreach( TrafficClass currentTraffic in pair.Value )
			{
				UtilityFunctions.ChangeActiveState( currentTraffic.gameObject, false );
			}
		}
	}


	private void OnLevelWasLoaded(int level)
	{
		SetAllPrefabsInactive();
	}


  #endregion Methods

} // end PrefabPoolManager
