/*
 * Runs the garage screen, where the player browses cars, drivers and car paints, previews the
 * chosen car and driver under holder transforms, and buys or unlocks them. Listeners are
 * registered only while the component is enabled. A browse event passes through HandleGarageEvent
 * to HandleChangeIndex, which rebuilds the preview with HandleCustomization and then refreshes the
 * buy, play, unlock and Facebook buttons in ChangeUnlock. Every handler shares the tab in
 * SelectedCustomization and the index field, while the selection itself is stored on
 * CustomizationManager. Switching tabs, or entering or leaving the panel, puts a locked car,
 * driver or paint back to index 0.
 */
using UnityEngine;
using UnityEngine.UI;
using Bus_UI;
using WelbeVel.Events;

namespace Bus_UI
{
	public class GaragePanel : Panel
	{
		[SerializeField]
		private Transform carHolder;
		[SerializeField]
		private Transform driverHolder;
		/// <summary>
		/// Preview instances, null until built and set back to null when destroyed;
		/// HandleChangeTypeOfCustomization treats null as a signal to build from the saved
		/// selection.
		/// </summary>
		RCCCarControllerV2 theCar;
		Traffic.AnimatedPerson theDriver;
		[SerializeField]
		private Button buyButton;
		[SerializeField]
		private Button playButton;
		[SerializeField]
		private GameObject unlockButtonParent;
		[SerializeField]
		private Text unlockButtonText;
		[SerializeField]
		private GameObject facebookButton;

		[SerializeField]
		private Transform highLight;
		[SerializeField]
		private Transform carButton;
		[SerializeField]
		private Transform colorButton;
		[SerializeField]
		private Transform driverButton;

		/// <summary>
		/// Position inside the list of the active tab; HandleGarageEvent passes it as the current
		/// id when a browse step is added to it.
		/// </summary>
		private int index = 0;

		public CustomizationManager.TypeOfCustomization SelectedCustomization = CustomizationManager.TypeOfCustomization.Car;


		void OnEnable()
		{
			// Each AddListener here has a matching RemoveListener in OnDisable, so a disabled
			// panel receives none of these events.
			EventSystem.Instance.AddListener<SelectGarageEvent>(HandleGarageEvent);
			EventSystem.Instance.AddListener<SelectTypeOfCustomization>(HandleSelectTypeOfCustomization);
			EventSystem.Instance.AddListener<Bus_UI.SucceededSwitchPanelEvent>(HandleChangePanelEvent);
			EventSystem.Instance.AddListener<WelbeVel.Events.FacebookEvent>(HandleFacebookButton);
		}

		void OnDisable()
		{
			EventSystem.Instance.RemoveListener<SelectGarageEvent>(HandleGarageEvent);
			EventSystem.Instance.RemoveListener<SelectTypeOfCustomization>(HandleSelectTypeOfCustomization);
			EventSystem.Instance.RemoveListener<Bus_UI.SucceededSwitchPanelEvent>(HandleChangePanelEvent);
			EventSystem.Instance.RemoveListener<WelbeVel.Events.FacebookEvent>(HandleFacebookButton);
		}

		void HandleFacebookButton(FacebookEvent e)
		{
			// Only a car flagged as unlockable by a Facebook like is unlocked here, and the unlock
			// is saved at once.
			if(CustomizationManager.Instance.CurrentCar != null && CustomizationManager.Instance.CurrentCar.UnlockableByLikingFacebook == true)
			{
				CustomizationManager.Instance.CurrentCar.Unlocked = true;
				SaveScore.Instance.SaveCustomizationData();
				// The buttons show the car only on the car tab; a locked driver or paint keeps its own.
				if (SelectedCustomization == CustomizationManager.TypeOfCustomization.Car)
					SwitchButtons(true);
			}
		}

		void HandleChangePanelEvent(SucceededSwitchPanelEvent e)
		{
			if (e.theTypeOfPanelItWasChangedTo == MyType)
			{

				// The rating popup is requested at most once, and only after more than one login,
				// because the flag is set before the popup is raised.
				if (SaveScore.Instance.AmountOfLogins > 1 && !SaveScore.Instance.AlreadyAskedForRating && SaveScore.Instance.AskForRating)
				{
					SaveScore.Instance.AlreadyAskedForRating = true;
					EventSystem.Instance.Raise(new RequestSwitchPopUpEvent(TypeOfPopup.RATE_GAME, false));
				}

				if (SelectedCustomization == CustomizationManager.TypeOfCustomization.None)
				{
					SelectedCustomization = CustomizationManager.TypeOfCustomization.Car;
				}
				// Passing reset as true forces the refresh even when the tab has not changed, so
				// any destroyed preview is rebuilt and the buttons are redrawn.
				HandleChangeTypeOfCustomization(SelectedCustomization, true);
			}
			else
			{
				// Leaving the garage drops a locked car, driver or paint as changing tabs does, then
				// destroys the preview car and driver, so the next visit builds them again.
				if (theCar != null)
				{
					HandleChangeTypeOfCustomization(SelectedCustomization, true);
				}
				ResetAll();
			}
		}

		void HandleGarageEvent(SelectGarageEvent e)
		{
			// A None tab leaves maxIndex at 0. The Paint range comes from the paint count of the
			// current car, so it changes with the car.
			int maxIndex = 0;
			switch (SelectedCustomization)
			{
				case CustomizationManager.TypeOfCustomization.Car:
					maxIndex = CustomizationManager.Instance.CarDataLength;
					break;
				case CustomizationManager.TypeOfCustomization.Driver:
					maxIndex = CustomizationManager.Instance.DriverLength;
					break;
				case CustomizationManager.TypeOfCustomization.Paint:
					maxIndex = CustomizationManager.Instance.CurrentCar.CarPaintLength;
					break;
			}
			// UtilityFunctions.CalculateSelectedId decides how the new id is stepped or limited
			// within 0 to maxIndex.
			int newIndex = UtilityFunctions.CalculateSelectedId(e.index, e.stopAtEnd, 0, maxIndex, e.addToCurrentSelectedId, index);

			HandleChangeIndex(newIndex);
		}

		void HandleChangeIndex(int newIndex)
		{
			// Order matters: HandleCustomization sets the current car, driver or paint that
			// ChangeUnlock then reads.
			index = newIndex;
			HandleCustomization(index, SelectedCustomization);
			ChangeUnlock();
		}

		void ChangeUnlock()
		{
			// int.MaxValue stays as the shown cost when the tab is None and no case matches.
			int cost = int.MaxValue;
			bool unlocked = false;
			bool unlockableByLikingFacebook = false;

			switch (SelectedCustomization)
			{
				case CustomizationManager.TypeOfCustomization.Car:
					unlocked = CustomizationManager.Instance.CurrentCar.Unlocked;
					cost = CustomizationManager.Instance.CurrentCar.CarCost;
					unlockableByLikingFacebook = CustomizationManager.Instance.CurrentCar.UnlockableByLikingFacebook;
					break;
				case CustomizationManager.TypeOfCustomization.Driver:
					unlocked = CustomizationManager.Instance.CurrentDriver.Unlocked;
					cost = CustomizationManager.Instance.CurrentDriver.DriverCost;
					break;
				case CustomizationManager.TypeOfCustomization.Paint:
					unlocked = CustomizationManager.Instance.CurrentCar.CurrentCarPaint.Unlocked;
					cost = CustomizationManager.Instance.CurrentCar.CurrentCarPaint.PaintCost;
					break;
			}

			// Only the Car case can set the like flag; drivers and paints leave it false, so the
			// Facebook button is hidden on their tabs.
			if (unlockableByLikingFacebook && !SaveScore.Instance.LikedOnFaceBook)
			{
				UtilityFunctions.ChangeActiveState(facebookButton, true);
			}
			else 
			{
				UtilityFunctions.ChangeActiveState(facebookButton, false);
			}
			// For example, a cost of 300 shows "Unlock for: 300".
			unlockButtonText.text = "Unlock for: " + cost;
			SwitchButtons(unlocked);
		}

		void HandleCustomization(int _index, CustomizationManager.TypeOfCustomization _theCustomization)
		{
			switch (_theCustomization)
			{
				case CustomizationManager.TypeOfCustomization.Car:
					{
						// The previous preview is destroyed first, so only one car sits under
						// carHolder.
						ResetCar();

						// The selection is stored on the manager even for a locked item;
						// HandleChangeTypeOfCustomization later puts a locked car or driver back
						// to index 0.
						CustomizationManager.Instance.CurrentCar = CustomizationManager.Instance.CarData[_index];
						CustomizationManager.Instance.SelectedCar = _index;
						theCar = CustomizationManager.Instance.CurrentCar.QuickInstantiateCarController();
						// The kinematic body and the disabled controller keep the preview car from
						// falling or driving. The local transform is then zeroed so the car sits
						// exactly on the holder.
						theCar.GetComponent<Rigidbody>().isKinematic = true;
						theCar.enabled = false;
						theCar.transform.parent = carHolder;
						theCar.transform.localEulerAngles = Vector3.zero;
						theCar.transform.localPosition = Vector3.zero;
						theCar.transform.localScale = Vector3.one;
						break;
					}
				case CustomizationManager.TypeOfCustomization.Driver:
					{
						ResetDriver();

						CustomizationManager.Instance.CurrentDriver = CustomizationManager.Instance.Drivers[_index];
						CustomizationManager.Instance.SelectedDriver = _index;
						// The driver is posed idle, and this panel's Update advances its
						// animation.
						theDriver = CustomizationManager.Instance.CurrentDriver.InstantiateDriverClass();
						theDriver.transform.parent = driverHolder;
						theDriver.transform.localEulerAngles = Vector3.zero;
						theDriver.transform.localPosition = Vector3.zero;
						theDriver.transform.localScale = Vector3.one;
						theDriver.SetToIdle();
						break;
					}

				case CustomizationManager.TypeOfCustomization.Paint:
					{
						// Paint changes the current car's paint in place and builds no new object.
						CustomizationManager.Instance.CurrentCar.CustomizePaint(false, _index);
						break;
					}
			}
		}




		void SwitchButtons(bool unlocked)
		{
			// A locked item shows the unlock label and the buy button; an unlocked one shows only
			// play. The Facebook button is hidden when the item is unlocked and is otherwise left
			// as ChangeUnlock set it.
			UtilityFunctions.ChangeActiveState(unlockButtonParent, !unlocked);
			UtilityFunctions.ChangeActiveState(buyButton.gameObject, !unlocked);
			UtilityFunctions.ChangeActiveState(playButton.gameObject, unlocked);
			if (unlocked)
			{
				UtilityFunctions.ChangeActiveState(facebookButton, false);
			}
		}

		public void TryToBuy()
		{
			// Reads the same item that ChangeUnlock shows. If that item is already unlocked, the
			// call does nothing.
			int cost = int.MaxValue;
			bool unlocked = false;

			switch (SelectedCustomization)
			{
				case CustomizationManager.TypeOfCustomization.Car:
					unlocked = CustomizationManager.Instance.CurrentCar.Unlocked;
					cost = CustomizationManager.Instance.CurrentCar.CarCost;
					break;
				case CustomizationManager.TypeOfCustomization.Driver:
					unlocked = CustomizationManager.Instance.CurrentDriver.Unlocked;
					cost = CustomizationManager.Instance.CurrentDriver.DriverCost;
					break;
				case CustomizationManager.TypeOfCustomization.Paint:
					unlocked = CustomizationManager.Instance.CurrentCar.CurrentCarPaint.Unlocked;
					cost = CustomizationManager.Instance.CurrentCar.CurrentCarPaint.PaintCost;
					break;
			}

			if (!unlocked)
			{

				// For example, with 500 money and a cost of 300, money drops to 200, the item is
				// unlocked and saved, and the play button replaces the buy button.
				if (SaveScore.Instance.Money >= cost)
				{
					SaveScore.Instance.Money -= cost;
					switch (SelectedCustomization)
					{
						case CustomizationManager.TypeOfCustomization.Car:
							CustomizationManager.Instance.CurrentCar.Unlocked = true;
							break;
						case CustomizationManager.TypeOfCustomization.Driver:
							CustomizationManager.Instance.CurrentDriver.Unlocked = true;
							break;
						case CustomizationManager.TypeOfCustomization.Paint:
							CustomizationManager.Instance.CurrentCar.CurrentCarPaint.Unlocked = true;
							break;
					}
					SaveScore.Instance.SaveCustomizationData();
					AudioManager.Instance.PlayBuySound();
					SwitchButtons(true);
				}
				else
				{
					EventSystem.Instance.Raise(new RequestSwitchPopUpEvent(TypeOfPopup.NOT_ENOUGH_GOLD, false));
				}
			}
		}

		void Update()
		{
			if (theDriver != null)
			{
				// The driver's animation is advanced from here each frame while a preview driver
				// exists.
				theDriver.AnimatedPersonUpdate();
			}
		}

		void HandleSelectTypeOfCustomization(SelectTypeOfCustomization e)
		{
			HandleChangeTypeOfCustomization(e.TheTypeOfCustomizationSelected);
		}

		void ResetAll()
		{
			ResetCar();
			ResetDriver();
		}

		void ResetCar()
		{
			if (theCar != null)
			{
				// DestroyImmediate removes the object at once, so a new preview created in the
				// same frame does not share the holder with the old one.
				DestroyImmediate(theCar.gameObject);
				theCar = null;
			}
		}

		void ResetDriver()
		{
			if (theDriver != null)
			{
				DestroyImmediate(theDriver.gameObject);
				theDriver = null;
			}
		}

		void HandleChangeTypeOfCustomization(CustomizationManager.TypeOfCustomization typeOfCustomization, bool reset = false)
		{
			// Runs on a tab change, or always when reset is true.
			if (typeOfCustomization != SelectedCustomization || reset)
			{
				// A missing preview is built from the saved selection, and an existing preview
				// that is locked is put back to index 0.
				if (theCar == null)
				{
					HandleCustomization(CustomizationManager.Instance.SelectedCar, CustomizationManager.TypeOfCustomization.Car);
				}
				else if (!CustomizationManager.Instance.CurrentCar.Unlocked)
				{
					HandleCustomization(0, CustomizationManager.TypeOfCustomization.Car);
				}

				if (theDriver == null)
				{
					HandleCustomization(CustomizationManager.Instance.SelectedDriver, CustomizationManager.TypeOfCustomization.Driver);
				}
				else if (!CustomizationManager.Instance.CurrentDriver.Unlocked)
				{
					HandleCustomization(0, CustomizationManager.TypeOfCustomization.Driver);
				}

				// SelectedCustomization still holds the previous tab at this point. A locked or
				// missing paint therefore reverts to index 0 only when that previous tab is Paint,
				// including a reset on the Paint tab.
				if (SelectedCustomization == CustomizationManager.TypeOfCustomization.Paint)
				{
					if (CustomizationManager.Instance.CurrentCar.CurrentCarPaint == null || !CustomizationManager.Instance.CurrentCar.CurrentCarPaint.Unlocked)
					{
						HandleCustomization(0, CustomizationManager.TypeOfCustomization.Paint);
					}
				}

				switch (typeOfCustomization)
				{
					case CustomizationManager.TypeOfCustomization.Car:
						// SetParent with false keeps the highlight's local offsets, so it sits the
						// same way on each tab button.
						highLight .SetParent(carButton, false);
						SelectedCustomization = typeOfCustomization;
						// index is loaded from the manager so the next browse step starts from the
						// stored selection.
						index = CustomizationManager.Instance.SelectedCar;
						break;

					case CustomizationManager.TypeOfCustomization.Driver:
						highLight .SetParent(driverButton, false);
						SelectedCustomization = typeOfCustomization;
						index = CustomizationManager.Instance.SelectedDriver;
						break;

					case CustomizationManager.TypeOfCustomization.Paint:
						highLight .SetParent(colorButton, false);
						SelectedCustomization = typeOfCustomization;
						index = CustomizationManager.Instance.CurrentCar.CurrentCarPaintIndex;
						break;
				}
				// The buttons are refreshed only after the new tab is set, because ChangeUnlock
				// reads SelectedCustomization.
				ChangeUnlock();
			}
		}
	}
}
