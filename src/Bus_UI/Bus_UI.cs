/*
 * Unity UI button behaviours built on OverrideButton, which hooks the sibling Button's onClick to
 * a virtual ButtonClick while the component is enabled and plays the click sound. Most subclasses
 * call that base click and then raise a request event through EventSystem.Instance, carrying
 * values set in the Inspector, so listening managers decide what actually happens. A few call a
 * singleton or open a URL directly. BlinkingColorButton runs a countdown in Update that swaps its
 * images between two colors until clicked or disabled, and SettingsButton either flips an on/off
 * setting or cycles a three-state control scheme.
 */
using UnityEngine;
using WelbeVel.Events;

namespace Bus_UI
{
    /// <summary>
    /// RequireComponent makes the editor add a Button alongside this one, so the GetComponent
    /// lookups below have one to find.
    /// </summary>
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class OverrideButton : MonoBehaviour
    {
        /// <summary>
        /// Looked up lazily in both OnEnable and OnDisable, since either can be the first callback
        /// to need it.
        /// </summary>
        private UnityEngine.UI.Button theButton;

        protected virtual void OnEnable()
        {
            if (theButton == null)
            {
                theButton = gameObject.GetComponent<UnityEngine.UI.Button>();
            }
            // The listener is added on every enable and removed on every disable, so the pair
            // stays balanced and repeated enable cycles don't stack duplicate ButtonClick calls.
            theButton.onClick.AddListener(ButtonClick);
        }

        protected virtual void OnDisable()
        {
            if (theButton == null)
            {
                theButton = gameObject.GetComponent<UnityEngine.UI.Button>();
            }
            theButton.onClick.RemoveListener(ButtonClick);
        }

        /// <summary>
        /// Subclasses that override this and call base keep the click sound; an override that skips
        /// base, as BlinkingColorButton does, plays no sound.
        /// </summary>
        protected virtual void ButtonClick()
        {
            Singleton<AudioManager>.Instance.PlayClickSound();
        }
    }

    /// <summary>
    /// This button blinks when not selected.
    /// </summary>
    public class BlinkingColorButton : OverrideButton
    {
        /// <summary>
        /// Seconds between color flips; Update counts this field down, while its configured value
        /// is kept in baseTimeTillBlink.
        /// </summary>
        [SerializeField]
        private float timeTillBlink = 0.5f;
        [SerializeField]
        private UnityEngine.UI.Image[] buttonImages;
        [SerializeField]
        private Color colorOn;
        [SerializeField]
        private Color colorOff;

        /// <summary>
        /// Which of the two colors is shown; false selects colorOff.
        /// </summary>
        private bool buttonOn = false;
        private float baseTimeTillBlink;

        /// <summary>
        /// Guards Initialize so baseTimeTillBlink is captured once, from the configured interval,
        /// before timeTillBlink has been counted down.
        /// </summary>
        private bool initialized = false;
        private bool blinking;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Initialize must run before TurnBlinkingOn, which copies baseTimeTillBlink back into
            // the timer; in the other order the timer would be set to zero on first enable and
            // Update would never count it down.
            if (!initialized)
            {
                Initialize();
            }
            TurnBlinkingOn();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Stopping leaves the images at whatever color they last had.
            TurnBlinkingOff();
        }

        void Initialize()
        {
            baseTimeTillBlink = timeTillBlink;
            initialized = true;
            buttonOn = false;
            // Starts every image at colorOff.
            ChangeButton();
        }

        public void TurnBlinkingOn()
        {
            blinking = true;
            // Restarts the countdown at the full interval, so the first flip comes one interval
            // after this call.
            timeTillBlink = baseTimeTillBlink;
        }

        protected override void ButtonClick()
        {
            // Clicking only stops the blink without calling base, so no click sound plays and the
            // current color stays.
            TurnBlinkingOff();
        }

        public void TurnBlinkingOff()
        {
            blinking = false;
        }

        // Update is called once per frame
        void Update()
        {
            if (blinking)
            {
                // The > 0 check means a zero or negative interval never counts down, so the button
                // never blinks; e.g. with the default 0.5 s at 60 frames per second, about 30
                // frames pass before each flip.
                if (timeTillBlink > 0)
                {
                    timeTillBlink -= Time.deltaTime;
                    if (timeTillBlink <= 0)
                    {
                        // Any overshoot below zero is dropped by resetting to the full interval,
                        // so flips land slightly later than exact multiples of it.
                        timeTillBlink = baseTimeTillBlink;
                        buttonOn = !buttonOn;
                        ChangeButton();
                    }
                }
            }
        }

        void ChangeButton()
        {
            // Applies the current color to each assigned image, skipping null slots in the array.
            foreach (UnityEngine.UI.Image img in buttonImages)
            {
                if (img != null)
                {
                    if (buttonOn)
                    {
                        img.color = colorOn;
                    }
                    else
                    {
                        img.color = colorOff;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Buys an item based on the Enum PurchaseID
    /// </summary>
    public class BuyItemButton : OverrideButton
    {
        /// <summary>
        /// Item to buy; UnibillManager.BuyPack maps this enum value to an index in its purchasable
        /// item list.
        /// </summary>
        [SerializeField]
        private UnibillManager.PurchasableItemEnum purchaseID;

        protected override void ButtonClick()
        {
            base.ButtonClick();
            Singleton<UnibillManager>.Instance.BuyPack(purchaseID);
        }
    }

    /// <summary>
    /// Changes the panel by sending message to the PanelManager.
    /// </summary>
    public class ChangePanelButton : OverrideButton
    {
        [SerializeField]
        private TypeOfPanel thePanelToGoTo;
        /// <summary>
        /// Passed unchanged in the request; its effect is up to the event's listener.
        /// </summary>
        [SerializeField]
        private bool toggle;

        protected override void ButtonClick()
        {
            base.ButtonClick();
            // The button only raises the request; whatever listens to RequestSwitchPanelEvent does
            // the switching.
            EventSystem.Instance.Raise(new RequestSwitchPanelEvent(thePanelToGoTo, toggle));
        }
    }

    /// <summary>
    /// Changes the popup by sending a message to the PopupManager.
    /// </summary>
    public class ChangePopupButton : OverrideButton
    {
        [SerializeField]
        private TypeOfPopup thePopupToShow;
        [SerializeField]
        private bool toggle;

        protected override void ButtonClick()
        {
            base.ButtonClick();
            // Same request pattern as ChangePanelButton, but for popups.
            EventSystem.Instance.Raise(new RequestSwitchPopUpEvent(thePopupToShow, toggle));
        }
    }

    /// <summary>
    /// Changes the scene by sending message through EventSystem.
    /// </summary>
    public class ChangeSceneButton : OverrideButton
    {
        [SerializeField]
        private TypeOfScene theSceneToGoTo;

        protected override void ButtonClick()
        {
            base.ButtonClick();
            // Raises a scene request; no scene is loaded here.
            EventSystem.Instance.Raise(new RequestSwitchSceneEvent(theSceneToGoTo));
        }
    }

    /// <summary>
    /// Facebook button.
    /// </summary>
    public class FacebookButton : OverrideButton
    {
        public void Start()
        {
            // Start runs once per object, so a button whose stored flag is already set hides
            // itself on first activation.
            if (SaveScore.Instance.LikedOnFaceBook == true)
            {
                gameObject.SetActive(false);
            }
        }

        protected override void ButtonClick()
        {
            base.ButtonClick();
            // Raises the event, opens the page, stores the flag and then hides the button, so the
            // flag is already saved when this object is deactivated.
            EventSystem.Instance.Raise(new WelbeVel.Events.FacebookEvent());
            Application.OpenURL("https://www.facebook.com/WelbeVel");
            SaveScore.Instance.LikedOnFaceBook = true;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// This button links to all other games.
    /// </summary>
    public class MoreGamesButton : OverrideButton
    {
        protected override void ButtonClick()
        {
            base.ButtonClick();
            // The store-scheme address is tried first; the web address is opened only if that call
            // throws.
            try
            {
                Application.OpenURL("market://search?q=pub:WelbeVel");
            }
            catch
            {
                Application.OpenURL("https://play.google.com/store/apps/developer?id=WelbeVel");
            }
        }
    }

    public class PlayMovieButton : OverrideButton
    {
        protected override void ButtonClick()
        {
            // Adds nothing beyond the base click sound.
            base.ButtonClick();
        }
    }

    /// <summary>
    /// This button opens the store page to rate the game.
    /// </summary>
    public class RateGameButton : OverrideButton
    {
        protected override void ButtonClick()
        {
            base.ButtonClick();
            // Clears the stored prompt flag, raises a popup request for RATE_GAME with toggle
            // true, then opens the store page, in that order.
            SaveScore.Instance.AskForRating = false;
            EventSystem.Instance.Raise(new RequestSwitchPopUpEvent(TypeOfPopup.RATE_GAME, true));
            Application.OpenURL("market://details?id=com.vg.busdriver3d2015");
        }
    }


    /// <summary>
    /// Selects an ID and pushes to next index of ID.
    /// </summary>
    public class SelectIdButton : OverrideButton
    {
        /// <summary>
        /// index, addToCurrentIndex and stopAtEnd are passed unchanged in each subclass's select
        /// event, so how they are applied rests with that event's listener; this class adds no
        /// click behaviour of its own.
        /// </summary>
        [SerializeField]
        protected int index = 0;
        [SerializeField]
        protected bool addToCurrentIndex = false;
        [SerializeField]
        protected bool stopAtEnd = false;
    }

    /// <summary>
    /// Selects a camera Id.
    /// </summary>
    public class SelectCameraPositionButton : SelectIdButton
    {
        protected override void ButtonClick()
        {
            base.ButtonClick();
            EventSystem.Instance.Raise(new SelectCameraEvent(index, addToCurrentIndex, stopAtEnd));
        }
    }

    /// <summary>
    /// Selects a garage Id.
    /// </summary>
    public class SelectGarageButton : SelectIdButton
    {
        protected override void ButtonClick()
        {
            base.ButtonClick();
            EventSystem.Instance.Raise(new SelectGarageEvent(index, addToCurrentIndex, stopAtEnd));
        }
    }

    /// <summary>
    /// Selects a ID and pushes it to the LevelManger.
    /// </summary>
    public class SelectLevelButton : SelectIdButton
    {
       
        [SerializeField]
        private TypeOfScene goToSceneAfterSelect;
        [SerializeField]
        private TypeOfPanel goToPanelAfterSelect;

        protected override void ButtonClick()
        {
            base.ButtonClick();
            // Also passes the scene and panel to move to after selection, leaving that transition
            // to the event's listener.
            EventSystem.Instance.Raise(new SelectLevelEvent(index, addToCurrentIndex, stopAtEnd, goToSceneAfterSelect, goToPanelAfterSelect));
        }
    }

    /// <summary>
    /// Selects a levelpack Id.
    /// </summary>
    public class SelectLevelPackButton : SelectIdButton
    {
        /// <summary>
        /// Sent first in SelectLevelPackEvent, ahead of the shared ID fields.
        /// </summary>
        [SerializeField]
        private bool isNull;
        protected override void ButtonClick()
        {
            base.ButtonClick();
            EventSystem.Instance.Raise(new SelectLevelPackEvent(isNull, index, addToCurrentIndex, stopAtEnd));
        }
    }

    /// <summary>
    /// Select the type of customization you want to select
    /// </summary>
    public class SelectTypeOfCustomizationButton : OverrideButton
    {
        [SerializeField]
        private CustomizationManager.TypeOfCustomization theTypeOfCustomizationToSelect;

         protected override void ButtonClick()
        {
            base.ButtonClick();
            EventSystem.Instance.Raise(new SelectTypeOfCustomization(theTypeOfCustomizationToSelect));
        }
    }

    /// <summary>
    /// Set a Pausebutton that sets Game to Pause by way of Events.
    /// </summary>
    public class SetPauseButton : OverrideButton
    {
        [SerializeField]
        private SetToActivity setPauseToThisActivity;

        protected override void ButtonClick()
        {
            base.ButtonClick();
            // The configured activity is only carried in the event; nothing here changes pause
            // state.
            EventSystem.Instance.Raise(new PauseEvent(setPauseToThisActivity));
        }
    }

    /// <summary>
    /// A settings button that toggles settings.
    /// </summary>
    public class SettingsButton : OverrideButton
    {
        #region Inspector Variables

        /// <summary>
        /// One visual state: a color and caption applied together by ChangeButton.
        /// </summary>
        [System.Serializable]
        public class SettingsButtonLayOut
        {
            public Color buttonColor;
            public string buttonText;
        }

        [SerializeField]
        private SettingsButtonLayOut onLayOut;
        [SerializeField]
        private SettingsButtonLayOut offLayOut;
        /// <summary>
        /// Used only by the control-scheme cycle, for state 2.
        /// </summary>
        [SerializeField]
        private SettingsButtonLayOut extraLayOut;

        [SerializeField]
        private UnityEngine.UI.Image buttonImage;
        [SerializeField]
        private UnityEngine.UI.Text buttonText;
        [SerializeField]
        private TypeOfSettings theTypeOfSettings;
        [SerializeField]
        private SetToActivity setSettingsToThisActivity;

        /// <summary>
        /// Control-scheme state 0, 1 or 2; not used for the other setting types.
        /// </summary>
        [SerializeField]
        private int settingsState = 0;

        /// <summary>
        /// On/off value for the non-control-scheme types; when Start's switch has no matching case,
        /// the Inspector value is kept.
        /// </summary>
        [SerializeField]
        private bool settingsActive = true;

        #endregion

        #region Unity Callbacks

        void Start()
        {
            // Loads the stored value so the button shows the saved setting: CONTROLSCHEME reads an
            // int state, the other types a bool.
            switch (theTypeOfSettings)
            {
                case TypeOfSettings.MUSIC:
                    settingsActive = Singleton<SaveScore>.Instance.MusicOn;
                    break;
                case TypeOfSettings.SOUND_EFFECTS:
                    settingsActive = Singleton<SaveScore>.Instance.SoundsEffectsOn;
                    break;
                case TypeOfSettings.HIGH_QUALITY:
                    settingsActive = Singleton<SaveScore>.Instance.QualityHigh;
                    break;
                case TypeOfSettings.CONTROLSCHEME:
                    settingsState = Singleton<SaveScore>.Instance.ControlSettings;
                    break;
                default:
                    break;
            }

            // Picks the overload: the bool layout for on/off settings, the three-state layout for
            // the control scheme.
            if (theTypeOfSettings != TypeOfSettings.CONTROLSCHEME)
            {
                ChangeButton(settingsActive);
            }
            else
            {
                ChangeButton();
            }
        }

        #endregion

        #region Overrides

        protected override void ButtonClick()
        {
            base.ButtonClick();
            if (theTypeOfSettings != TypeOfSettings.CONTROLSCHEME)
            {
                // SetActivityToBool updates settingsActive through the ref from the configured
                // activity; the button shows the result and then SettingsEvent is raised, and this
                // path does not write to SaveScore itself.
                UtilityFunctions.SetActivityToBool(setSettingsToThisActivity, ref settingsActive);
                ChangeButton(settingsActive);
                EventSystem.Instance.Raise(new SettingsEvent(setSettingsToThisActivity, theTypeOfSettings));
            }
            else
            {
                // Cycles 0, 1, 2, 0: from state 2 the increment gives 3, which wraps to 0; the new
                // state is shown and saved straight to SaveScore, with no event raised.
                settingsState++;
                if (settingsState > 2)
                {
                    settingsState = 0;
                }
                ChangeButton();
                Singleton<SaveScore>.Instance.ControlSettings = settingsState;
            }
        }

        #endregion

        #region Private Methods

        void ChangeButton(bool _activity)
        {
            // Stores the value as well as drawing it, so the next click starts from what is shown.
            settingsActive = _activity;
            if (settingsActive)
            {
                buttonImage.color = onLayOut.buttonColor;
                buttonText.text = onLayOut.buttonText;
            }
            else
            {
                buttonImage.color = offLayOut.buttonColor;
                buttonText.text = offLayOut.buttonText;
            }
        }

        void ChangeButton()
        {
            // A state outside 0–2 leaves the image and text unchanged.
            if (settingsState == 0)
            {
                buttonImage.color = onLayOut.buttonColor;
                buttonText.text = onLayOut.buttonText;
            }
            else if (settingsState == 1)
            {
                buttonImage.color = offLayOut.buttonColor;
                buttonText.text = offLayOut.buttonText;
            }
            else if (settingsState == 2)
            {
                buttonImage.color = extraLayOut.buttonColor;
                buttonText.text = extraLayOut.buttonText;
            }
        }

        #endregion
    }

    /// <summary>
    /// Show an ad at the end of a level.
    /// </summary>
    public class ShowAdButton : OverrideButton
    {
        protected override void ButtonClick()
        {
            base.ButtonClick();
            // The button only triggers MainManager.ShowAd; showing the ad is left to it.
            Singleton<MainManager>.Instance.ShowAd();
        }
    }

    /// <summary>
    /// Selects a tutorial to switch to.
    /// </summary>
    public class SwitchTutorialButton : SelectIdButton
    {
        protected override void ButtonClick()
        {
            base.ButtonClick();
            EventSystem.Instance.Raise(new SelectTutorialEvent(index, addToCurrentIndex, stopAtEnd));
        }
    }

    /// <summary>
    /// Changes the money text on UI elements.
    /// </summary>
    public class ChangeMoneyLabel : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Text moneyLabel;

        void OnEnable()
        {
            // Subscribes first and then writes the saved money, since any change raised while the
            // label was disabled was missed.
            EventSystem.Instance.AddListener<ChangeMoneyEvent>(HandleChangeMoneyEvent);
            moneyLabel.text = Singleton<SaveScore>.Instance.Money.ToString();
        }

        void OnDisable()
        {
            // Unsubscribing on disable stops the EventSystem from calling into a disabled or
            // destroyed label.
            EventSystem.Instance.RemoveListener<ChangeMoneyEvent>(HandleChangeMoneyEvent);
        }

        void HandleChangeMoneyEvent(ChangeMoneyEvent e)
        {
            // Uses the value carried in the event rather than rereading SaveScore.
            moneyLabel.text = e.NewMoney.ToString();
        }
    }
}
