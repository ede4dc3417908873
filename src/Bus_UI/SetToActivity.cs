namespace Bus_UI
{
	/// <summary>
	/// Turns a state on, off, or to its opposite (see UtilityFunctions.SetActivityToBool).
	/// </summary>
	public enum SetToActivity
	{
		Active,
		Inactive,
		Toggle
	}
}
