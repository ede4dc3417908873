using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Bus_UI;



/// <summary>
/// Keeps the picked daily mission, its progress, the played-mission list and the last daily roll,
/// and pays gold rewards. Its state is saved as one string through SaveScore.
/// </summary>
public class MissionManager : Singleton<MissionManager>
{


  #region Variables



	[SerializeField]
	private Mission[]	allMissions												= null;	                      /* All missions exist here as ScriptableObjects	*/


	private List<Mission>	currentMissions										= new List<Mission>();      /* The missions the player currently has to complete	*/

	                                                                            /* All currentMissions divided by the CheckTime at which they are checked	*/
	private Dictionary<Mission.CheckTime, List<Mission>>	missionsSeparatedInCheckTime	= new Dictionary<Mission.CheckTime, List<Mission>>();


	private Mission							currentDailyMission	= null;	                      /* The current one to complete a day	*/
	/// <summary>
	/// Fixed reference point for counting days. Changing it shifts the day number and breaks
	/// comparison with the saved lastMomentDailyMissionsWereShown.
	/// </summary>
	private System.DateTime					startTime			= new System.DateTime(2015, 1, 1);
	/// <summary>
	/// 86400 seconds, so each whole day since startTime gives one step of the day counter.
	/// </summary>
	private int								secondsTillNewDailyMissionAppears = 60 * 60 * 24;
	/// <summary>
	/// Holds a day count since startTime, not a timestamp. It is saved first in the save string.
	/// </summary>
	private int								lastMomentDailyMissionsWereShown;

	private List<int>						playedMissions		= new List<int>();	/* Here will be saved which missions are allready been played. So the player can't play them again.	*/


  #endregion Variables




  #region Properties



	public Mission CurrentDailyMission
	{
		get { return currentDailyMission; }
	}


  #endregion Properties




  #region Initialization



	/// <summary>
	/// We reset some things and check for new Daily Missions when the game is initiated.
	/// </summary>
	public void Initialize()
	{
		// The buckets are built from currentMissions as it stands here. A daily mission added by
		// the next call rebuilds them, so it is checked like the others.
		ResetCurrentMissionsInMissionsSeparated();
		CheckForDailyMissions();
		ResetMissionsCompletion();
	}


	/// <summary>
	/// Adding and removing WelbeVel.Events.  
	/// </summary>
	void OnEnable()
	{
		WelbeVel.Events.EventSystem.Instance.AddListener<MissionCompletionEvent>(HandleMissionCompletionEvent);
	}


	/// <summary>
	/// Adding and removing WelbeVel.Events.  
	/// </summary>
	void OnDisable()
	{
		WelbeVel.Events.EventSystem.Instance.RemoveListener<MissionCompletionEvent>(HandleMissionCompletionEvent);
	}


  #endregion Initialization




  #region Methods



	/// <summary>
	/// For when a level has been completed we divide our currentMissions by their CheckTime.
	/// </summary>
	private void ResetCurrentMissionsInMissionsSeparated()
	{
		missionsSeparatedInCheckTime.Clear ();

		// One list is made for every CheckTime value, even an unused one.
		// CheckMissionsDuringGameTime can then index any bucket without a missing-key exception.
		foreach( Mission.CheckTime type in System.Enum.GetValues( typeof( Mission.CheckTime) ) )
		{
			missionsSeparatedInCheckTime.Add( type, new List<Mission>() );
		}

		foreach( Mission mission in currentMissions )
		{
			missionsSeparatedInCheckTime[ mission.CheckThisMissionAtThisTime ].Add( mission );
		}
	}


	/// <summary>
	/// Once per day new missions become available. This functions checks that.
	/// </summary>
	public void CheckForDailyMissions()
	{
		// Example: 3 days and 5 hours after startTime gives 277200 seconds. Dividing by 86400
		// gives day 3.
		int secondsSinceStartTime			= (int) ( System.DateTime.Now - startTime ).TotalSeconds;
		int daysSinceStartTime				= secondsSinceStartTime / secondsTillNewDailyMissionAppears;

		// Only one roll per day. The day is marked as used before the pick, so a day with no
		// allowed mission is skipped, not retried.
		if( daysSinceStartTime > lastMomentDailyMissionsWereShown )
		{
			lastMomentDailyMissionsWereShown = daysSinceStartTime;

			// Collect all daily missions.
			List<Mission> allDailyMissions = new List<Mission>();
			foreach(  Mission mission in allMissions )
			{
				if( mission.DailyMission )
				{
					allDailyMissions.Add( mission );
				}
			}

			int amountOfDailyMissions = allDailyMissions.Count;

			Mission missionToBecomeNew = null;
			// A refused mission leaves the list, so each try draws among the missions not yet
			// refused. The loop stops after Count tries even if every mission is refused.
			for(; amountOfDailyMissions > 0 && missionToBecomeNew == null; amountOfDailyMissions-- )
			{
				missionToBecomeNew = allDailyMissions[ Random.Range( 0, amountOfDailyMissions ) ];

				if( CheckIfMissionIsAllowed( missionToBecomeNew ) == false )
				{
					allDailyMissions.Remove( missionToBecomeNew );
					missionToBecomeNew = null;
				}
			}


			if( missionToBecomeNew != null )
			{
				// Clone so that changing progress or CompletedState does not alter the shared
				// ScriptableObject asset.
				missionToBecomeNew					= missionToBecomeNew.Clone();
				missionToBecomeNew.CompletedState	= Mission.Completion.Completable;
				currentMissions.Add( missionToBecomeNew );
				currentDailyMission					= missionToBecomeNew;
				ResetCurrentMissionsInMissionsSeparated();

				// Save
				SaveScore.Instance.SaveMissionData();
			}			
		}
	}


	/// <summary>
	/// Some missions should only be made available when certain other missions have been played before. This function checks that.
	/// </summary>
	private bool CheckIfMissionIsAllowed( Mission _mission )
	{
		// Refused if a blocking mission is in currentMissions, if a blocking mission was played,
		// or if a required mission is not yet played. Empty lists refuse nothing.
		foreach( int notAvailableMission in _mission.NotAvailableWhenTheseMissionsAreCurrentlyPlayed )
		{
			foreach( Mission currentMission in currentMissions )
			{
				if( currentMission.MissionIndex == notAvailableMission )
				{
					return false;
				}
			}
		}

		foreach( int notAvailableMission in _mission.NotAvailableWhenTheseMissionsHaveBeenPlayed )
		{
			if( playedMissions.Contains( notAvailableMission ) )
			{
				return false;
			}
		}

		foreach( int notAvailableMission in _mission.NotAvailableWhenTheseMissionsHaveNotBeenPlayed )
		{
			if( playedMissions.Contains( notAvailableMission ) == false )
			{
				return false;
			}
		}

		return true;
	}


	/// <summary>
	/// For when a new gameround starts we reset the variable CompletedState in our missions. If we don't do this. The missions will still display the completion state of the last played round.
	/// </summary>
	public void ResetMissionsCompletion()
	{
		foreach( Mission currentMission in currentMissions )
		{
			currentMission.CompletedState = Mission.Completion.Completable;
		}
	}
	

	/// <summary>
	/// For when a game state occurs we send the gameinformation to our missions and check them.
	/// </summary>
	public void CheckMissionsDuringGameTime( bool justFinishedLevel, bool justFinishedLevelPack, int amountOfMistakes, int amountOfPassengers, int amountOfSpeed, int amountOfTimeForLevel, int amountOfTimeForLevelPart, int amountOfHappiness, Mission.CheckTime checkTime )
	{
		switch( checkTime )
		{
		case Mission.CheckTime.CheckDuringGameUpdate:
			// Calls with false: the check happens while driving, before the level ends.
			foreach( Mission missionToCheck in missionsSeparatedInCheckTime[ checkTime ] )
			{
				missionToCheck.IsMissionCompleted( false, justFinishedLevel, justFinishedLevelPack, amountOfMistakes, amountOfPassengers, amountOfSpeed, amountOfTimeForLevel, amountOfTimeForLevelPart, amountOfHappiness );
			}

			break;

		case Mission.CheckTime.CheckAtEndOfLevel:
			foreach( Mission missionToCheck in missionsSeparatedInCheckTime[ checkTime ] )
			{
				missionToCheck.IsMissionCompleted( true, justFinishedLevel, justFinishedLevelPack, amountOfMistakes, amountOfPassengers, amountOfSpeed, amountOfTimeForLevel, amountOfTimeForLevelPart, amountOfHappiness );
			}

			// At level end the during-game missions are checked again with true, so they get a
			// final check with the end-of-level values.
			foreach( Mission missionToCheck in missionsSeparatedInCheckTime[ Mission.CheckTime.CheckDuringGameUpdate ] )
			{
				missionToCheck.IsMissionCompleted( true, justFinishedLevel, justFinishedLevelPack, amountOfMistakes, amountOfPassengers, amountOfSpeed, amountOfTimeForLevel, amountOfTimeForLevelPart, amountOfHappiness );
			}

			break;

		case Mission.CheckTime.CheckAtStartOfGame:
		case Mission.CheckTime.CheckAtEndOfLevelPart:
		case Mission.CheckTime.CheckAtEndOfLevelPack:
			foreach( Mission missionToCheck in missionsSeparatedInCheckTime[ checkTime ] )
			{
				missionToCheck.IsMissionCompleted( true, justFinishedLevel, justFinishedLevelPack, amountOfMistakes, amountOfPassengers, amountOfSpeed, amountOfTimeForLevel, amountOfTimeForLevelPart, amountOfHappiness );
			}

			break;
		}
	}


	/// <summary>
	/// For when completed Missions make them be completed! Or missions disappear. Gifts are given.
	/// </summary>
	public void CompleteMissions()
	{
		ResetMissionsCompletion();

		// Save
		SaveScore.Instance.SaveMissionData();
	}


	/// <summary>
	/// Handle mission when completed.
	/// </summary>
	private void HandleMissionCompletionEvent( MissionCompletionEvent e )
	{
		// Only a mission reporting Completed is paid. Other states raised through this event are
		// ignored.
		if( e.TheMission.CompletedState == Mission.Completion.Completed )
		{
			CompleteMission( e.TheMission );
		}
	}


	/// <summary>
	/// Gives rewards of finished missions and removes missions from current mission list.
	/// </summary>
	/// <param name="_mission">The mission completed.</param>
	public void CompleteMission( Mission _mission )
	{
		foreach( Mission.MissionReward reward in _mission.AllMissionRewardsOfThisMission )
		{
			switch(	reward.MyTypeOfReward )
			{
			case Mission.MissionReward.TypeOfReward.Gold:
				// Goes through the Money setter, so a ChangeMoneyEvent is raised and the value is
				// stored in PlayerPrefs.
				SaveScore.Instance.Money += reward.AmountOrIndex;
				break;
			case Mission.MissionReward.TypeOfReward.Specific_Car:
				break;
			}
		}

		// Recording the index lets CheckIfMissionIsAllowed block or unlock later missions. Nothing
		// stops the same index being added more than once.
		playedMissions.Add( _mission.MissionIndex );

		// Removal is by reference, so _mission must be the clone held in currentMissions, not the
		// asset.
		currentMissions.Remove( _mission );

		// Save
		SaveScore.Instance.SaveMissionData();
	}


	/// <summary>
	/// Makes a string with all save information of all missions.
	/// </summary>
	public string GetMissionManagerSaveData()
	{
		StringBuilder returnString = new StringBuilder();


		// Format: day|index=missionData>index=missionData|played>played. Example:
		// "42|3=abc>7=def|1>5". Mission save strings must contain none of '|', '>' or '='.
		returnString.Append( lastMomentDailyMissionsWereShown.ToString() );
		returnString.Append( "|" );
		returnString.Append( GetMissionSaveData() );
		returnString.Append( "|" );
		returnString.Append( GetMissionsPlayedData() );

		return returnString.ToString();
	}


	/// <summary>
	/// Makes a string with all save information of all missions.
	/// </summary>
	public string GetMissionSaveData()
	{
		StringBuilder returnString = new StringBuilder();

		for( int i = 0; i < currentMissions.Count; i++ )
		{
			if( i > 0 )
			{
				returnString.Append( ">" );
			}


			Mission theMission = currentMissions[ i ];

			returnString.Append( theMission.MissionIndex.ToString() );
			returnString.Append( "=" );
			returnString.Append( theMission.GetSaveString() );
		}

		return returnString.ToString();
	}


	/// <summary>
	/// Makes a string with all played missions.
	/// </summary>
	public string GetMissionsPlayedData()
	{
		StringBuilder returnString = new StringBuilder();

		for( int i = 0; i < playedMissions.Count; i++ )
		{
			if( i > 0 )
			{
				returnString.Append( ">" );
			}

			returnString.Append( playedMissions[ i ] );
		}

		return returnString.ToString();
	}



	/// <summary>
	/// Sets the save information of all missions. Should be done at loading.
	/// </summary>
	public void SetMissionManagerSaveData( string saveString )
	{
		string[] mainSplit = saveString.Split( '|' );

		// An empty section still counts, so "0||" is valid. Any other number of '|' sections skips
		// the whole load.
		if( mainSplit.Length == 3 )
		{
			// Failed parsing sets the day to 0, so a daily mission is rolled again on the next
			// check.
			int.TryParse( mainSplit[ 0 ], out lastMomentDailyMissionsWereShown );
			SetMissionsSaveData( mainSplit[ 1 ] );
			SetMissionsPlayedData( mainSplit[ 2 ] );
		}
		else
		{
			Debug.LogError( "Mission List Save String is not3. Save String is: " + saveString );
		}
	}


	/// <summary>
	/// Sets the save information for all ungoing missions of all missions. Should be done at loading.
	/// </summary>
	private void SetMissionsSaveData( string saveString )
	{
		// mit > teilen
		if( saveString != string.Empty  )
		{
			// Loaded missions are appended without clearing. Loading twice duplicates missions.
			string[] mainSplit = saveString.Split( '>' );
			for( int i = 0; i < mainSplit.Length; i++ )
			{
				// mit = teilen
				string[] innerSplit = mainSplit[ i ].Split( '=' );

				if( innerSplit.Length == 2 )
				{
					Mission newMission;
					int theMissionIndex = 0;

					if( int.TryParse( innerSplit[ 0 ], out theMissionIndex ) )
					{
						// Saved indices with no matching asset in allMissions are dropped without
						// a message.
						foreach( Mission mission in allMissions )
						{
							if( theMissionIndex == mission.MissionIndex )
							{
								newMission = mission.Clone();
								newMission.SetSaveString( innerSplit[ 1 ] );

								currentMissions.Add( newMission );

								if( newMission.DailyMission == true ) 
								{
									currentDailyMission = newMission;
								}

								break;
							}
						}
					}
				}
				else
				{
					Debug.LogError( "Mission Save String is not 2. Save String is: " + mainSplit[ i ] + "of" + saveString );
				}
			}
		}
	}

	/// <summary>
	/// Appends without clearing. Empty or non-numeric entries such as "" are skipped by TryParse.
	/// </summary>
	private void SetMissionsPlayedData( string saveString )
	{
		// mit > teilen
		string[] mainSplit = saveString.Split( '>' );

		for( int i = 0; i < mainSplit.Length; i++ )
		{
			int theMissionIndex = 0;

			if( int.TryParse( mainSplit[ i ], out theMissionIndex ) )
			{
				playedMissions.Add( theMissionIndex );
			}
		}
	}

  #endregion Methods

}
