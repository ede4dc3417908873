// Plays the host: registers the scenes, loads the boot scene, lets the engine stand-in run frames
// until the game has loaded the menu scene, and prints a short summary.
using System;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		BootScene.Register();
		EngineHost.LoadScene(0);
		EngineHost.RunUntil(() => Application.loadedLevel == Constants.MENU_SCREEN_SCENE_NUMBER, 100);
		EngineHost.Frames(10);

		SaveScore save = SaveScore.Instance;
		Mission daily = MissionManager.Instance.CurrentDailyMission;
		Console.WriteLine("Logins: " + save.AmountOfLogins);
		Console.WriteLine("Money: " + save.Money);
		Console.WriteLine("Loaded scene: " + Application.loadedLevel + (Application.loadedLevel == Constants.MENU_SCREEN_SCENE_NUMBER ? " (menu)" : ""));
		Console.WriteLine("Daily mission: " + (daily == null ? "none today" : daily.NameOfMission + ", reward " + daily.AllMissionRewardsOfThisMission[0].AmountOrIndex + " gold"));
		return Application.loadedLevel == Constants.MENU_SCREEN_SCENE_NUMBER ? 0 : 1;
	}
}
