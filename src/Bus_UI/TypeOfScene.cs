namespace Bus_UI
{
	/// <summary>
	/// The scenes a switch can go to; GameManager turns them into scene indexes.
	/// </summary>
	public enum TypeOfScene
	{
		NONE,
		GAME,
		MAIN_MENU,
		PREVIOUS_SCENE,
		THIS_SCENE
	}
}
