/*
 * Keeps at most one popup visible by showing the requested Popup and hiding the rest, in response
 * to RequestSwitchPopUpEvent. The current popup is kept in a static field, so other code can read
 * CurrentPopup without holding a reference. The previous popup is kept per instance and is used
 * for toggle requests. Every switch that changes something raises a PauseEvent: Inactive when the
 * new popup is NONE, Active otherwise.
 */
using UnityEngine;
using WelbeVel.Events;

namespace Bus_UI
{
    /// <summary>
    /// This script changes between different popups depending on events
    /// </summary>
    public class SwitchPopupScript : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// Get the type of the current popup
        /// </summary>
        /// <value>The current popup.</value>
        public static TypeOfPopup CurrentPopup
        {
            get
            {
                return currentPopup;
            }
        }

        #endregion Properties

        #region Member Fields

        [SerializeField]
        private Popup[] allPopups; // Drag in all popups in the editor

        [SerializeField]
        private TypeOfPopup startingPopUp; // Set this in the inspector

        private TypeOfPopup previousPopup;

        /// <summary>
        /// Static fields are shared by all instances and keep their value when a new scene loads,
        /// so Awake starts previousPopup from the value the last scene left.
        /// </summary>
        private static TypeOfPopup currentPopup;


        #endregion Member Fields

        #region MonoBehaviour

        private void OnEnable()
        {
            EventSystem.Instance.AddListener<RequestSwitchPopUpEvent>(SwitchPopupEvent);
        }

        private void OnDisable()
        {
            EventSystem.Instance.RemoveListener<RequestSwitchPopUpEvent>(SwitchPopupEvent);
        }
        /// <summary>
        /// This runs in Awake, before any Start in the scene. SwitchPanelScript's Start and the
        /// close-popup request it raises therefore come after the starting popup has been set.
        /// </summary>
        private void Awake()
        {
            this.previousPopup = currentPopup;
            SwitchPopup(this.startingPopUp);
            // This is set even when SwitchPopup changed nothing, so later toggles start from the
            // starting popup.
            currentPopup = this.startingPopUp;
        }

        #endregion MonoBehaviour

        #region Event Handling

        public void SwitchPopupEvent(RequestSwitchPopUpEvent theEvent)
        {
            // A toggle request for the current popup is rewritten to the previous popup. For
            // example, toggling TUTORIAL while it is open returns to the popup that was open
            // before it.
            if (theEvent.Toggle && currentPopup == theEvent.TheTypeOfPopupToChangeTo)
            {
                theEvent.TheTypeOfPopupToChangeTo = this.previousPopup;
            }
            SwitchPopup(theEvent.TheTypeOfPopupToChangeTo);
        }

        #endregion Event Handling

        #region Actions

        /// <summary>
        /// Switches to the popup that is of the provided type
        /// </summary>
        public void SwitchPopup(TypeOfPopup type)
        {
            if (this.allPopups != null)
            {
                // The rule is the same as for panels: a switch counts if any Show or Hide returns
                // true. A type that no popup carries, such as NONE, hides them all.
                bool canChangePanel = false;
                foreach (Popup popup in this.allPopups)
                {
                    if (popup.MyType == type)
                    {
                        bool result = popup.Show();

                        if (!canChangePanel)
                        {
                            canChangePanel = result;
                        }
                    }
                    else
                    {
                        bool result = popup.Hide();

                        if (!canChangePanel)
                        {
                            canChangePanel = result;
                        }
                    }
                }

                if (canChangePanel)
                {
                    // The history changes only when visibility changed, so a request that changes
                    // nothing neither updates the history nor raises a PauseEvent.
                    this.previousPopup = currentPopup;
                    currentPopup = type;

                    if (currentPopup == TypeOfPopup.NONE)
                    {
                        EventSystem.Instance.Raise(new PauseEvent(SetToActivity.Inactive));
                    }
                    else
                    {
                        EventSystem.Instance.Raise(new PauseEvent(SetToActivity.Active));
                    }
                }
            }
        }

        #endregion Actions
    }
}
