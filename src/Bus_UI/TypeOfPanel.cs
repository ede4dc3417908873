namespace Bus_UI
{
	/// <summary>
	/// The panels of the menu and game screens. NONE, the default, is no panel.
	/// </summary>
	public enum TypeOfPanel
	{
		NONE,
		MAIN_MENU,
		MAIN_MENU_TUTORIAL,
		LEVEL_SELECT,
		GARAGE,
		SHOP,
		GAME_SCREEN_CONTROLS,
		GAME_SCREEN_PASSENGERS,
		GAME_SCREEN_PAUSE,
		GAME_SCREEN_WIN,
		GO_BACK_SCREEN
	}
}
