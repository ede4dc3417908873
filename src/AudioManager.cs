using UnityEngine;
using WelbeVel.Events;
using Bus_UI;


/// <summary>
/// Plays the music and the game's sound effects. The music plays from Initialize on while
/// SaveScore.MusicOn, and a music SettingsEvent starts or stops it; effects play only while
/// SaveScore.SoundsEffectsOn. Sources not set in the inspector are found or added on this object.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{

  #region Variables



	public enum TypeOfSound { SoundEffect, Music }


	[SerializeField]
	private AudioClip		music;
	[SerializeField]
	private AudioClip		clickSound;
	[SerializeField]
	private AudioClip		buySound;
	[SerializeField]
	private AudioClip		checkPointSound;
	[SerializeField]
	private AudioClip		levelCompleteSound;
	[SerializeField]
	private AudioClip		audienceScreamSound;

	[SerializeField]
	private AudioSource		musicSource;
	[SerializeField]
	private AudioSource		effectsSource;


	private bool initialized = false;

	/// <summary>
	/// Follows SaveScore.MusicOn: taken from it in Initialize, then changed by the same SettingsEvent
	/// SaveScore handles, so both agree whichever of the two hears the event first.
	/// </summary>
	private bool musicOn = true;


	/// <summary>
	/// When not set: this object's AudioSource, unless that one already plays the effects.
	/// </summary>
	private AudioSource MusicSource
	{
		get
		{
			if( musicSource == null )
			{
				musicSource = GetComponent<AudioSource>();

				if( musicSource == null || musicSource == effectsSource )
				{
					musicSource = gameObject.AddComponent<AudioSource>();
				}
			}

			return musicSource;
		}
	}

	private AudioSource EffectsSource
	{
		get				{ if( effectsSource == null ) effectsSource = gameObject.AddComponent<AudioSource>(); return effectsSource; }
	}


  #endregion Variables




  #region Initialization



	void OnEnable()
	{
		EventSystem.Instance.AddListener<SettingsEvent>( HandleSettingsEvent );
	}


	void OnDisable()
	{
		EventSystem.Instance.RemoveListener<SettingsEvent>( HandleSettingsEvent );
	}


	/// <summary>
	/// Starts the looping music if the player has it on. Runs after the save is loaded.
	/// </summary>
	public void Initialize()
	{
		initialized			= true;
		musicOn				= Singleton<SaveScore>.Instance.MusicOn;
		MusicSource.clip	= music;
		MusicSource.loop	= true;

		UpdateMusic();
	}


	/// <summary>
	/// Music settings start or stop the music; no music plays before Initialize.
	/// </summary>
	private void HandleSettingsEvent( SettingsEvent e )
	{
		if( initialized && e.TypeOfSettingsToInfluence == TypeOfSettings.MUSIC )
		{
			UtilityFunctions.SetActivityToBool( e.SetSettingsToThisActivity, ref musicOn );
			UpdateMusic();
		}
	}


	private void UpdateMusic()
	{
		if( musicOn == false )
		{
			MusicSource.Stop();
		}
		else if( MusicSource.isPlaying == false )
		{
			MusicSource.Play();
		}
	}


  #endregion Initialization




  #region Sounds



	public void PlayClickSound()				{ PlayEffect( clickSound ); }
	public void PlayBuySound()					{ PlayEffect( buySound ); }
	public void PlayCheckPoint()				{ PlayEffect( checkPointSound ); }
	public void PlayLevelCompleteSound()		{ PlayEffect( levelCompleteSound ); }
	public void PlayAudienceScreamSound()		{ PlayEffect( audienceScreamSound ); }


	/// <summary>
	/// Plays a clip once through the effects source while sound effects are on.
	/// </summary>
	private void PlayEffect( AudioClip clip )
	{
		if( clip != null && Singleton<SaveScore>.Instance.SoundsEffectsOn )
		{
			EffectsSource.PlayOneShot( clip );
		}
	}


	/// <summary>
	/// Plays another object's source with the given pitch and volume, when its kind of sound is on.
	/// </summary>
	public void PlaySound( AudioSource source, TypeOfSound type, float pitch, float volume )
	{
		bool soundOn = type == TypeOfSound.Music ? Singleton<SaveScore>.Instance.MusicOn : Singleton<SaveScore>.Instance.SoundsEffectsOn;

		if( source != null && soundOn )
		{
			source.pitch	= pitch;
			source.volume	= volume;
			source.Play();
		}
	}


  #endregion Sounds

}
