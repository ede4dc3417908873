/*
 * Pages through the tutorial pages inside the tutorial popup when a SelectTutorialEvent arrives. A
 * step forward hides the old page and shows the new one. Any other step asks for the whole
 * tutorial popup to be toggled closed.
 */
using UnityEngine;
using WelbeVel.Events;

namespace Bus_UI
{
    public class TutorialPopup : Popup
    {
        #region Member Fields

        [SerializeField]
        private GameObject[] tutorialPopups;

        /// <summary>
        /// Pages are only switched on here when the index rises, so whether page 0 is visible
        /// depends on how it is set up in the scene.
        /// </summary>
        private int tutorialIndex = 0;
        private int previousIndex = -1;

        #endregion Member Fields

        #region MonoBehaviour

        private void OnEnable()
        {
            EventSystem.Instance.AddListener<SelectTutorialEvent>(HandleSelectTutorialEvent);
        }

        private void OnDisable()
        {
            EventSystem.Instance.RemoveListener<SelectTutorialEvent>(HandleSelectTutorialEvent);
        }

        #endregion MonoBehaviour
        
        #region Event Handling

        private void HandleSelectTutorialEvent(SelectTutorialEvent  e)
        {
            // The next index comes from UtilityFunctions.CalculateSelectedId. It uses the event's
            // fields, the range from 0 to the number of pages, and the current index.
            SwitchTutorialPopup(UtilityFunctions.CalculateSelectedId(e.index, e.stopAtEnd, 0, this.tutorialPopups.Length, e.addToCurrentSelectedId, this.tutorialIndex));
        }

        #endregion Event Handling

        #region Public Methods
        private void SwitchTutorialPopup(int index)
        {
            this.previousIndex = this.tutorialIndex;
            this.tutorialIndex = index;
            // The index is stored before this check, so a backward request keeps the lower index.
            // For example, 2 to 3 hides page 2 and shows page 3, while 3 to 3 or 3 to 1 raises a
            // TUTORIAL toggle.
            if (this.previousIndex < this.tutorialIndex)
            {
                if (this.previousIndex >= 0)
                {
                    this.tutorialPopups[this.previousIndex].SetActive(false);
                }
                this.tutorialPopups[this.tutorialIndex].SetActive(true);
            }
            else
            {
                // The toggle closes the tutorial only if TUTORIAL is the current popup. Otherwise
                // it opens it.
                EventSystem.Instance.Raise(new RequestSwitchPopUpEvent(TypeOfPopup.TUTORIAL, true));
            }
        }

        #endregion Public Methods
    }
}
