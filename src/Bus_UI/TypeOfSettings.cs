namespace Bus_UI
{
	/// <summary>
	/// The player settings a SettingsButton changes.
	/// </summary>
	public enum TypeOfSettings
	{
		MUSIC,
		SOUND_EFFECTS,
		HIGH_QUALITY,
		CONTROLSCHEME
	}
}
