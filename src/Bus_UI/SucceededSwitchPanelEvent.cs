/*
 * UI event that reports the panel type a switch actually changed to, after a panel switch request.
 */
using WelbeVel.Events;

namespace Bus_UI
{
    public class SucceededSwitchPanelEvent : UIEvent
    {
        public TypeOfPanel theTypeOfPanelItWasChangedTo;
        public SucceededSwitchPanelEvent(TypeOfPanel _theTypeOfPanel)
        {
            theTypeOfPanelItWasChangedTo = _theTypeOfPanel;
        }
    }
}
