/*
 * Keeps one menu panel visible at a time by showing the requested Panel and hiding all the others.
 * Switches come from RequestSwitchPanelEvent, BackButtonEvent and the Escape key. The current and
 * previous panel are remembered, so a toggle request for the panel already shown goes back to the
 * previous one. A switch that changes something closes any popup, is announced, and runs side
 * effects for some panels. The game-scene subclass opens the tutorial popup for players who
 * haven't finished it. The menu subclass sends those players to the tutorial variant of the main
 * menu.
 */
using UnityEngine;
using WelbeVel.Events;

namespace Bus_UI
{
    /// <summary>
    /// This script changes between different panels (i.e. menu screens that consist of buttons etc.) depending on events
    /// </summary>
    public class SwitchPanelScript : MonoBehaviour
    {
        #region Member Fields

        /// <summary>
        /// Every switch visits each entry, so a panel missing from this array is never shown or
        /// hidden by this script.
        /// </summary>
        [SerializeField]
        private Panel[] allPanels;

        [SerializeField]
        protected TypeOfPanel startingPanel; // Set this in the inspector

        /// <summary>
        /// The panel to return to when a toggle request names the panel that is already current.
        /// </summary>
        private TypeOfPanel previousPanel;

        private TypeOfPanel currentPanel;

        #endregion Member Fields

        #region MonoBehaviour

        protected virtual void OnEnable()
        {
            EventSystem.Instance.AddListener<RequestSwitchPanelEvent>(SwitchPanelEvent);
            EventSystem.Instance.AddListener<BackButtonEvent>(GoBackEvent);
        }

        protected virtual void OnDisable()
        {
            EventSystem.Instance.RemoveListener<RequestSwitchPanelEvent>(SwitchPanelEvent);
            EventSystem.Instance.RemoveListener<BackButtonEvent>(GoBackEvent);
        }

        /// <summary>
        /// Switches to the starting panel (set in the inspector)
        /// </summary>
        protected virtual void Start()
        {
            // Before the first switch, currentPanel still holds the enum's default value, and
            // previousPanel starts from that value.
            this.previousPanel = this.currentPanel;

            // A forced panel from GameManager replaces the inspector choice once. Resetting it to
            // NONE stops a later Start from using it again.
            if(Singleton<GameManager>.Instance.ForcedStartingPanel != TypeOfPanel.NONE)
            {
                this.startingPanel = Singleton<GameManager>.Instance.ForcedStartingPanel;
                Singleton<GameManager>.Instance.ForcedStartingPanel = TypeOfPanel.NONE;
            }

            SwitchPanel(this.startingPanel);
            // This is set only when SwitchPanel changed nothing, so a panel the menu subclass
            // rerouted to (MAIN_MENU_TUTORIAL) stays the current one.
            if(this.currentPanel == this.previousPanel)
                this.currentPanel = this.startingPanel;
        }

        #endregion MonoBehaviour

        #region Event Handling

        public void SwitchPanelEvent(RequestSwitchPanelEvent theEvent)
        {
            // A toggle request for the current panel is rewritten to the previous panel, so
            // toggling a panel that is open closes it.
            if(theEvent.Toggle && this.currentPanel == theEvent.TheTypeOfPanelToChangeTo)
            {
                theEvent.TheTypeOfPanelToChangeTo = this.previousPanel;
            }

            SwitchPanel(theEvent.TheTypeOfPanelToChangeTo);
        }

        #endregion Event Handling

        #region Actions

        /// <summary>
        /// Switches to the panel that is of the provided type
        /// </summary>
        public virtual void SwitchPanel(TypeOfPanel type)
        {
            // When allPanels is null, nothing is switched and no events are raised.
            if(this.allPanels != null)
            {
                // Becomes true once any Show or Hide call returns true. A type that no panel
                // carries, such as NONE, still hides every panel, and the switch counts if any
                // Hide returned true.
                bool canChangePanel = false;
                foreach(Panel panel in this.allPanels)
                {
                    if(panel.MyType == type)
                    {
                        bool result = panel.Show();
                        
                        if(!canChangePanel)
                        {
                            canChangePanel = result;
                        }
                    }
                    else
                    {
                        bool result = panel.Hide();

                        if(!canChangePanel)
                        {
                            canChangePanel = result;
                        }
                    }
                }

                if(canChangePanel)
                {
                    // Closes any open popup on every switch that changed something, before the
                    // switch is announced, so a popup a listener opens stays open.
                    EventSystem.Instance.Raise(new RequestSwitchPopUpEvent(TypeOfPopup.NONE, false));
                    EventSystem.Instance.Raise(new SucceededSwitchPanelEvent(type));

                    switch(type)
                    {
                        case TypeOfPanel.LEVEL_SELECT:
                            {
                                // When no level pack is set yet, a SelectLevelPackEvent with fixed
                                // arguments is raised.
                                if(Singleton<GameManager>.Instance.CurrentLevelPack == null)
                                {
                                    EventSystem.Instance.Raise(new SelectLevelPackEvent(false, 0, false, false));
                                }
                            }
                            break;
                        case TypeOfPanel.SHOP:
                            {
                                // Sends one analytics hit on every switch to the shop, with the
                                // saved login count as the value.
                                Analytics.gua.sendEventHit("Shop", "Enter Shop Panel", "Enters Shop During This Login", Singleton<SaveScore>.Instance.AmountOfLogins);
                            }
                            break;
                        default:
                            {
                                break;
                            }
                    }

                    // The history is updated only when something changed, so a request that
                    // changes nothing leaves toggles and back presses as they were.
                    this.previousPanel = this.currentPanel;
                    this.currentPanel = type;
                }
            }
        }

        #endregion Actions

        #region Back Button

        private void Update()
        {
            // On Android, Unity reports the hardware back button as Escape, so it goes through the
            // same GoBack as BackButtonEvent.
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                GoBack();
            }
        }

        private void GoBackEvent(BackButtonEvent e)
        {
            GoBack();
        }

        private void GoBack()
        {
            // Panels not listed here, including GO_BACK_SCREEN and NONE, ignore the back key. The
            // calls go through the virtual SwitchPanel, so subclass rerouting still applies.
            switch(this.currentPanel)
            {
                case TypeOfPanel.MAIN_MENU:
                    {
                        SwitchPanel(TypeOfPanel.GO_BACK_SCREEN); // The Main menu has a special confirmation prompt when back is pressed to go back to the actual mainscreen of iOS / Android
                    }
                    break;
                case TypeOfPanel.GAME_SCREEN_PAUSE:
                    {
                        // NONE matches no panel here, so every panel is hidden and the game screen
                        // shows through.
                        SwitchPanel(TypeOfPanel.NONE); // Go back to the game screen
                    }
                    break;
                case TypeOfPanel.LEVEL_SELECT:
                case TypeOfPanel.SHOP:
                case TypeOfPanel.GARAGE:
                    {
                        SwitchPanel(TypeOfPanel.MAIN_MENU);
                    }
                    break;
            }
        }

        #endregion Back Button

        #region Misc

        public void Quit()
        {
            Application.Quit();
        }

        #endregion Misc
    }

    /// <summary>
    /// Game-scene variant that opens the tutorial popup after the starting panel has been shown.
    /// </summary>
    public class SwitchPanelScriptGame : SwitchPanelScript
    {
        #region MonoBehaviour

        protected override void Start()
        {
            base.Start();

            if(!Singleton<GameManager>.Instance.HasFinishedTutorial())
            {
                // This is raised after base.Start. A successful starting switch has already raised
                // its own close-popup request, so that request cannot close the tutorial.
                EventSystem.Instance.Raise(new RequestSwitchPopUpEvent(TypeOfPopup.TUTORIAL, false));
            }
        }

        #endregion MonoBehaviour
    }

    /// <summary>
    /// Menu variant that sends players who haven't finished the tutorial to MAIN_MENU_TUTORIAL
    /// whenever MAIN_MENU is requested.
    /// </summary>
    public class SwitchPanelScriptMenu : SwitchPanelScript
    {
        #region Public Methods

        public override void SwitchPanel(TypeOfPanel type)
        {
            // Only MAIN_MENU is rerouted. A direct request for MAIN_MENU_TUTORIAL goes through
            // unchanged.
            if(type == TypeOfPanel.MAIN_MENU)
            {
                if(!Singleton<GameManager>.Instance.HasFinishedTutorial())
                {
                    base.SwitchPanel(TypeOfPanel.MAIN_MENU_TUTORIAL);
                }
                else
                {
                    base.SwitchPanel(type);
                }
            }
            else
            {
                base.SwitchPanel(type);
            }
        }

        #endregion Public Methods

        #region MonoBehaviour

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        private void onRVAdCreditedEvent(int obj)
        {
            // Adds 1000 to the saved money. The int argument is not used.
            Singleton<SaveScore>.Instance.Money += 1000;
        }

        #endregion MonoBehaviour
    }
}
