namespace Bus_UI
{
	/// <summary>
	/// The popups shown over a panel. NONE, the default, is no popup.
	/// </summary>
	public enum TypeOfPopup
	{
		NONE,
		NOT_ENOUGH_GOLD,
		RATE_GAME,
		TUTORIAL
	}
}
