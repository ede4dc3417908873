/*
 * Extends the base panel show for the main menu by sliding the daily mission box into view and
 * filling it from the current daily mission. A completion event for that mission redraws the box.
 * A toggle swaps between the basic and info screens and records which one is shown in basicShown.
 */
namespace Bus_UI {
	using UnityEngine;
	using UnityEngine.UI;

	using WelbeVel.Events;

	public class MainMenuPanel : Panel {

		[SerializeField]
		private RectTransform dailyMissionContainer;
		[SerializeField]
		private GameObject basicDailyMissionScreen;
		[SerializeField]
		private GameObject infoDailyMissionScreen;
		[SerializeField]
		private float startY;
		[SerializeField]
		private float endY;
		[SerializeField]
		private float transitionTime;

		[SerializeField]
		private Text infoText;
		[SerializeField]
		private Text missionTitle;
		[SerializeField]
		private Text missionRewardInGold;

		[SerializeField]
		private GameObject[] turnOnObjectsWhenMissionIsCompleted;
		[SerializeField]
		private GameObject[] turnOffObjectsWhenMissionIsCompleted;

		private bool basicShown = false;

		void OnEnable()
		{
			EventSystem.Instance.AddListener<MissionCompletionEvent>(HandleMissionCompletionEvent);
		}

		void OnDisable()
		{
			EventSystem.Instance.RemoveListener<MissionCompletionEvent>(HandleMissionCompletionEvent);
		}

		public override bool Show()
		{
			// The box is placed back at startY each time, so the slide replays on every show.
			dailyMissionContainer.position = new Vector3(dailyMissionContainer.transform.position.x, startY, dailyMissionContainer.transform.position.z);

			Mission theMission = MissionManager.Instance.CurrentDailyMission;
			// With no mission, the manager is asked to check once. If there is still none, the box
			// stays at startY and the screen is not switched.
			if (theMission == null)
			{
				MissionManager.Instance.CheckForDailyMissions();
				theMission = MissionManager.Instance.CurrentDailyMission;
			}
			if (theMission != null)
			{
				ChangeScreenAccordingToMission(theMission);
				SwitchDailyMissionScreen(true);

				// Tweens the box to endY over transitionTime seconds.
				LeanTween.move(dailyMissionContainer, new Vector3(dailyMissionContainer.transform.localPosition.x, endY, dailyMissionContainer.transform.localPosition.z), transitionTime);
			}

			// The base result is returned whether or not a mission was found.
			return base.Show();
		}

		void HandleMissionCompletionEvent(MissionCompletionEvent e)
		{
			// Only a completion event for the current daily mission, in the Completed state,
			// redraws the box.
			if (e.TheMission.CompletedState == Mission.Completion.Completed && e.TheMission == MissionManager.Instance.CurrentDailyMission)
			{
				ChangeScreenAccordingToMission(e.TheMission);
			}
		}


		void ChangeScreenAccordingToMission(Mission _theMission)
		{
			infoText.text = _theMission.MissionDescription;
			missionTitle.text = _theMission.NameOfMission;
			missionRewardInGold.text = _theMission.MissionRewardInGold().ToString();

			bool missionIsCompleted = _theMission.CompletedState == Mission.Completion.Completed;
			// Completion turns the first group of objects on and the second group off.
			foreach (GameObject go in turnOnObjectsWhenMissionIsCompleted)
			{
				UtilityFunctions.ChangeActiveState(go, missionIsCompleted);
			}

			foreach (GameObject go in turnOffObjectsWhenMissionIsCompleted)
			{
				UtilityFunctions.ChangeActiveState(go, !missionIsCompleted);
			}
		}

		public void ToggleDailyMissionScreen()
		{
			SwitchDailyMissionScreen(!basicShown);
		}

		public void SwitchDailyMissionScreen(bool showBasic)
		{
			UtilityFunctions.ChangeActiveState(basicDailyMissionScreen, showBasic);
			UtilityFunctions.ChangeActiveState(infoDailyMissionScreen, !showBasic);
			basicShown = showBasic;
		}
	}
}
