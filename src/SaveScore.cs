/*
 * Holds player settings, money and login count in fields that mirror PlayerPrefs keys, and moves
 * the save strings of other managers to and from PlayerPrefs. Most property setters write their
 * key at once, and Money also raises a ChangeMoneyEvent first. Initialize starts a fresh save when
 * the AmountOfLogins key is missing and loads the existing one otherwise, counting a login in both
 * cases. Settings events switch the music, sound and quality flags and store their volume or index
 * as 1 or 0, which Load_Game later turns back into the flags.
 */
using UnityEngine;
using WelbeVel.Events;
using Bus_UI;


public class SaveScore : Singleton<SaveScore>
{

  #region Variables



	/// <summary>
	/// Setting this disableADs will show some ads again. Like the secret levels.
	/// </summary>
	private bool disableAds	= false;
	public bool DisableAds
	{
		get				{ return disableAds; }
		// Stored as 1 or 0, and Load_Game reads it back only when the key exists.
		set				{ disableAds = value; PlayerPrefs.SetInt("DisableAds", disableAds ? 1 : 0); }
	}


	/// <summary>
	/// Does the user want to have this known on rating.
	/// </summary>
	private bool askForRating = true;
	public bool AskForRating
	{
		get				{ return askForRating; }
		set				{ askForRating = value; PlayerPrefs.SetInt("AskForRating", askForRating ? 1 : 0); }
	}


	/// <summary>
	/// Kept only in memory: nothing writes it to PlayerPrefs, so it is false again each time the
	/// object is created.
	/// </summary>
	private bool	alreadyAskedForRating = false;
	public bool		AlreadyAskedForRating
	{
		get			{ return alreadyAskedForRating; }
		set			{ alreadyAskedForRating = value; }
	}


	private int amountOfLogins = 0;
	public int AmountOfLogins
	{
		get				{ return amountOfLogins; }
		set				{ amountOfLogins = value; PlayerPrefs.SetInt("AmountOfLogins", amountOfLogins); }
	}


	private bool likedOnFaceBook = false;
	public bool LikedOnFaceBook
	{
		get				{ return likedOnFaceBook; }
		set				{ likedOnFaceBook = value; PlayerPrefs.SetInt("LikedOnFaceBook", likedOnFaceBook ? 1 : 0); }
	}


	[SerializeField]
	private int money = 0;
	public int Money
	{
		get				{ return money; }
		set
		{
			// The event goes out before the field changes, so it carries the old amount from the
			// field and the new one from the argument, and it is raised on every set, even with an
			// equal value.
			EventSystem.Instance.Raise( new ChangeMoneyEvent( money, value ) );
			
			money = value;
			
			PlayerPrefs.SetInt( "Money", money );
		}
	}


	[SerializeField]
	private int boughtMoney = 0;
	public int BoughtMoney
	{
		get				{ return boughtMoney; }
		set				{ boughtMoney = value; PlayerPrefs.SetInt( "BoughtMoney", boughtMoney ); }
	}


	/// <summary>
	/// No setter: Load_Game derives this from MusicVolume being above 0, and HandleSettingsEvent
	/// changes it.
	/// </summary>
	private bool musicOn = true;
	public bool MusicOn
	{
		get				{ return musicOn; }
	}


	private int musicVolume = 1;
	public int MusicVolume
	{
		get				{ return musicVolume; }
		set				{ musicVolume = value; PlayerPrefs.SetInt( "MusicVolume", musicVolume); }
	}


	private bool soundsEffectsOn = true;
	public bool SoundsEffectsOn
	{
		get				{ return soundsEffectsOn; }
	}


	private int soundEffectsVolume = 1;
	public int SoundEffectsVolume
	{
		get				{ return soundEffectsVolume; }
		set				{ soundEffectsVolume = value; PlayerPrefs.SetInt( "SoundVolume", soundEffectsVolume ); }
	}
	

	private bool qualityHigh = true;
	public bool QualityHigh
	{
		get				{ return qualityHigh; }
	}


	private int qualityIndex = 1;
	public int QualityIndex 
	{
		get				{ return qualityIndex; }
		set				{ qualityIndex = value; PlayerPrefs.SetInt("QualityIndex", qualityIndex ); }
	}


	private int controlSettings				= 0;
	public int ControlSettings
	{
		get				{ return controlSettings; }
		set
		{
			controlSettings = value; PlayerPrefs.SetInt( "ControlSettings", controlSettings );
		}
	}


	/// <summary>
	/// Pop-up state lives only in memory and changes only through SetPopUp.
	/// </summary>
	public enum PopUpState { ShowingPopUp, NoPopUp, }
	private PopUpState thePopUpState = PopUpState.NoPopUp;

	public PopUpState ThePopUpState
	{
		get				{ return thePopUpState; }
	}


  #endregion Variables
	




  #region Initialization



	/// <summary>
	/// Adding and removing WelbeVel.Events.  
	/// </summary>
	void OnEnable()
	{
		EventSystem.Instance.AddListener<SettingsEvent>( HandleSettingsEvent );
	}

	
	/// <summary>
	/// Adding and removing WelbeVel.Events.  
	/// </summary>
	void OnDisable()
	{
		EventSystem.Instance.RemoveListener<SettingsEvent>( HandleSettingsEvent );
	}


	/// <summary>
	/// Handle Change to Setting Events. Like the Music Settings or SoundEffect Settings.
	/// </summary>
	private void HandleSettingsEvent( SettingsEvent e )
	{
		// Each case applies Active, Inactive or Toggle to its flag and then saves the matching
		// value through the property. For example, Toggle on MUSIC with music on turns musicOn
		// false and stores 0 under MusicVolume, so the next Load_Game starts with music off.
		switch( e.TypeOfSettingsToInfluence )
		{
		case TypeOfSettings.MUSIC:
			UtilityFunctions.SetActivityToBool( e.SetSettingsToThisActivity, ref musicOn );
			
			if( musicOn == true )
			{
				MusicVolume = 1;
			}
			else
			{
				MusicVolume = 0;
			}
			
			break;
			
			
		case TypeOfSettings.SOUND_EFFECTS:

			UtilityFunctions.SetActivityToBool( e.SetSettingsToThisActivity, ref soundsEffectsOn );
			if( soundsEffectsOn == true )
			{
				SoundEffectsVolume = 1;
			}
			else
			{
				SoundEffectsVolume = 0;
			}
			
			break;
			
			
		case TypeOfSettings.HIGH_QUALITY:
			
			UtilityFunctions.SetActivityToBool( e.SetSettingsToThisActivity, ref qualityHigh );

			if( qualityHigh == true )
			{
				QualityIndex = 1;
			}
			else
			{
				QualityIndex = 0;
			}
			
			break;
		} // end switch
	} // end HandleSettingsEvent


	/// <summary>
	/// Makes a new save game.
	/// </summary>
	public void Initialize()
	{
		// The AmountOfLogins key marks an existing save. Reset_Save deletes every key, but the
		// increment at the end writes this one again, so on a first run it becomes 1 and the next
		// Initialize loads instead.
		if( PlayerPrefs.HasKey( "AmountOfLogins" ) == false )
		{
			Debug.Log( "Creating Save" );
			Reset_Save();
		}
		else
		{
			// Defaults come first, so fields that Load_Game reads only when their key exists keep
			// standard values.
			reset_variables();
			
			Load_Game();
			Debug.Log( "Save Exist" );
		}

		AmountOfLogins++;
	}


	/// <summary>
	/// Loads the the player's saved information.
	/// </summary>
	public void Load_Game()
	{ 
		// PlayerPrefs.GetInt gives 0 for a missing key, so a missing volume or quality key turns
		// that setting off.
		money							= PlayerPrefs.GetInt( "Money" );
		amountOfLogins					= PlayerPrefs.GetInt( "AmountOfLogins" );
		soundEffectsVolume				= PlayerPrefs.GetInt( "SoundVolume"	 );
		
		if( soundEffectsVolume > 0 )
		{
			soundsEffectsOn = true;
		}
		else
		{
			soundsEffectsOn = false;
		}


		musicVolume						= PlayerPrefs.GetInt( "MusicVolume" );

		if( musicVolume > 0 )
		{
			musicOn = true;
		}
		else
		{
			musicOn = false;
		}
		

		qualityIndex					= PlayerPrefs.GetInt( "QualityIndex" );
		
		if( qualityIndex > 0 )
		{
			qualityHigh = true;
		}
		else
		{
			qualityHigh = false;
		}
		
		
		controlSettings					= PlayerPrefs.GetInt( "ControlSettings" );
		
		
		if( PlayerPrefs.HasKey( "AskForRating" ) )
		{
			askForRating = PlayerPrefs.GetInt("AskForRating") == 1 ? true : false;
			
		}
		
		if( PlayerPrefs.HasKey( "DisableAds" ) )
		{
			disableAds = PlayerPrefs.GetInt("DisableAds") == 1 ? true : false;
		}
		
		if( PlayerPrefs.HasKey( "LikedOnFaceBook" ) )
		{
			likedOnFaceBook = PlayerPrefs.GetInt("LikedOnFaceBook") == 1 ? true : false;
		}


		// The stored strings go to the other managers to parse, and MissionManager expects three
		// parts separated by '|' and logs an error otherwise.
		string allLevelSaveData = PlayerPrefs.GetString( "LevelSaveData" );
		Singleton<GameManager>.Instance.SetLevelPackSaveData( allLevelSaveData );


		string allCustomizationSaveData = PlayerPrefs.GetString( "CustomizationSaveData" );
		Singleton<CustomizationManager>.Instance.SetCustomizationsSaveData( allCustomizationSaveData );


		string missionSaveData = PlayerPrefs.GetString( "MissionSaveData" );
		MissionManager.Instance.SetMissionManagerSaveData( missionSaveData );
	} // end of public void Load_Game


	/// <summary>
	/// Resets the variables. Sets it to standardvalues.
	/// </summary>
	private void reset_variables()
	{
		Debug.Log( "RESETTING VARS" );

		askForRating				= true;
		amountOfLogins				= 0;
		money						= 0;
		disableAds					= false;
		musicVolume					= 1;
		soundEffectsVolume			= 1;
	}


	/// <summary>
	/// Save the customization data.
	/// </summary>
	public void SaveCustomizationData()
	{
		string allCustomizationSaveData = Singleton<CustomizationManager>.Instance.GetCustomizationsSaveString();
		PlayerPrefs.SetString( "CustomizationSaveData", allCustomizationSaveData );
	}


	/// <summary>
	/// Save the level data.
	/// </summary>
	public void SaveLevelData()
	{
		string allLevelSaveData = Singleton<GameManager>.Instance.GetLevelPackSaveData();
		PlayerPrefs.SetString( "LevelSaveData", allLevelSaveData );
	}


	/// <summary>
	/// Save the current ongoing missions.
	/// </summary>
	public void SaveMissionData()
	{
		// The string holds the last daily-mission day, the current missions and the played
		// missions, joined by '|'.
		string missionSaveData = MissionManager.Instance.GetMissionManagerSaveData();
		PlayerPrefs.SetString( "MissionSaveData", missionSaveData );
	}


	/// <summary>
	/// Deleted all saved information and replaces them for standard values.
	/// </summary>
	public void Reset_Save()
	{
		// DeleteAll removes every key, including the level, customization and mission strings. The
		// properties below then write the defaults back, and the level and customization strings
		// are rebuilt from those managers' current state.
		PlayerPrefs.DeleteAll();
		reset_variables();
		
		SoundEffectsVolume	= 1;
		MusicVolume			= 1;
		QualityIndex		= 1;
		DisableAds			= false;
		AskForRating		= true;
		LikedOnFaceBook		= false;


		SaveCustomizationData();
		SaveLevelData();
	}


	/// <summary>
	/// Set the state of the poppie.
	/// </summary>
	public void SetPopUp( PopUpState _popUpState )
	{
		thePopUpState = _popUpState;
	}


  #endregion Initialization

}
