using WelbeVel.Events;

namespace Bus_UI
{
    /// <summary>
    /// Asks for a panel change; with Toggle, asking for the current panel goes back to the previous one.
    /// </summary>
    public class RequestSwitchPanelEvent : UIEvent
    {
        public TypeOfPanel TheTypeOfPanelToChangeTo;
        public bool Toggle;
        public RequestSwitchPanelEvent(TypeOfPanel _theTypeOfPanel, bool _toggle)
        {
            TheTypeOfPanelToChangeTo = _theTypeOfPanel;
            Toggle = _toggle;
        }
    }
}
