/*
 * Starts the game twice against one PlayerPrefs file. The first start must create a save with one
 * login, every current selection and music playing, and the second start must read that save back.
 */
using System.IO;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartGameTests : GameTest
	{
		[Fact]
		public void FirstStartCreatesSaveAndNextStartLoadsIt()
		{
			StartGame();
			Assert.Equal(1, SaveScore.Instance.AmountOfLogins);
			Assert.NotNull(CustomizationManager.Instance.CurrentCar);
			Assert.NotNull(CustomizationManager.Instance.CurrentDriver);
			Assert.NotNull(GameManager.Instance.CurrentLevel);
			Assert.NotNull(MissionManager.Instance.CurrentDailyMission);
			Assert.True(AudioManager.Instance.GetComponent<AudioSource>().isPlaying);
			// Money is changed before the restart, so the check after it shows that the value came
			// from the saved file.
			SaveScore.Instance.Money = 350;

			RestartProcess();
			Assert.Equal(2, SaveScore.Instance.AmountOfLogins);
			Assert.Equal(350, SaveScore.Instance.Money);
			Assert.Equal(Constants.MENU_SCREEN_SCENE_NUMBER, Application.loadedLevel);
		}
	}
}
