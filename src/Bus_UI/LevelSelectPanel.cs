/*
 * Shows a level pack on the level select screen: its picture and colour, the locked or unlocked
 * widgets, and one button per level with a lock icon. It draws the current pack from GameManager
 * at Start and redraws whenever a pack switch succeeds.
 */
namespace Bus_UI {
	using UnityEngine;
	using UnityEngine.UI;
	using WelbeVel.Events;
	using System;

	public class LevelSelectPanel : Panel
	{
		/// <summary>
		/// Pairs a level button with its lock icon.
		/// </summary>
		[System.Serializable]
		class ButtonImage
		{
			public GameObject Parent;
			public GameObject Lock;
		}

		[SerializeField]
		private RawImage levelImage;
		[SerializeField]
		private Image[] coloredImages;

		[SerializeField]
		private GameObject[] showOnLocked;
		[SerializeField]
		private GameObject[] showOnUnlocked;
		[SerializeField]
		private ButtonImage[] levelButtons;

		void OnEnable()
		{
			EventSystem.Instance.AddListener<SucceedSwitchLevelPackEvent>(HandleSwitchLevelPackEvent);
		}

		void OnDisable()
		{
			EventSystem.Instance.RemoveListener<SucceedSwitchLevelPackEvent>(HandleSwitchLevelPackEvent);
		}


		void Start()
		{
			ShowLevelPack(GameManager.Instance.CurrentLevelPack);
		}

		void HandleSwitchLevelPackEvent(SucceedSwitchLevelPackEvent e)
		{
			ShowLevelPack(e.SwitchedLevelPack);
		}

		void ShowLevelPack(LevelPack theLevelPack)
		{
			// A null pack leaves the screen as it was.
			if (theLevelPack != null)
			{
				levelImage.texture = theLevelPack.PictureOfPack;
				foreach(Image image in coloredImages)
				{
					if (image != null)
					{
						image.color = theLevelPack.ColorOfPack;
					}
				}

				foreach (GameObject go in showOnLocked)
				{
					// Objects are toggled only when their state differs, so a locked pack shows
					// the showOnLocked objects and an unlocked pack shows the showOnUnlocked ones.
					if (go != null && go.activeSelf == theLevelPack.Unlocked)
					{
						go.SetActive(!theLevelPack.Unlocked);
					}
				}

				foreach (GameObject go in showOnUnlocked)
				{
					if (go != null && go.activeSelf != theLevelPack.Unlocked)
					{
						go.SetActive(theLevelPack.Unlocked);
					}
				}

				int amountOfLevelsInPack = theLevelPack.LevelsOfThisPack.Length;
				// Buttons beyond the pack's level count are hidden; for example, 5 levels and 8
				// buttons leave buttons 5 to 7 hidden. Each shown button's lock follows its own
				// level's Unlocked flag.
				for (int i = 0; i < levelButtons.Length; ++i)
				{
					ButtonImage theButtonImage = levelButtons[i];
					GameObject theParent = theButtonImage.Parent;
					if (i < amountOfLevelsInPack)
					{
						if (theParent.activeSelf == false)
						{
							theParent.SetActive(true);
						}

						if (theLevelPack.LevelsOfThisPack[i].Unlocked)
						{
							if (theButtonImage.Lock.activeSelf)
							{
								theButtonImage.Lock.SetActive(false);
							}
						}
						else
						{
							if (!theButtonImage.Lock.activeSelf)
							{
								theButtonImage.Lock.SetActive(true);
							}
						}
					}
					else
					{
						if (theParent.activeSelf == true)
						{
							theParent.SetActive(false);
						}
					}

				}
			}
		}
	}
}
