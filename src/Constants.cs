/// <summary>
/// Scene indexes of the build: 0 is the boot scene with MainManager, then the menu, the loading
/// screen and the game. Customising, level selection and the shop are panels of the menu scene, so
/// their numbers are the menu's.
/// </summary>
public static class Constants
{
	public const int MENU_SCREEN_SCENE_NUMBER		= 1;
	public const int LOADING_SCREEN_SCENE_NUMBER	= 2;
	public const int GAME_LEVEL_1_SCENE_NUMBER		= 3;

	public const int CUSTOMIZE_MENU_SCENE_NUMBER	= MENU_SCREEN_SCENE_NUMBER;
	public const int LEVEL_SELECTION_SCENE_NUMBER	= MENU_SCREEN_SCENE_NUMBER;
	public const int SHOP_SCENE_NUMBER				= MENU_SCREEN_SCENE_NUMBER;
}
