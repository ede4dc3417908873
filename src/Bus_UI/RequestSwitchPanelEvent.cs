using WelbeVel.Events;

namespace Bus_UI
{
    /// <summary>
    /// Asks for a panel change; Toggle says whether to show or hide it.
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
