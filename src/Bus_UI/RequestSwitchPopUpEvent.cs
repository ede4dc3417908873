using WelbeVel.Events;

namespace Bus_UI
{
    /// <summary>
    /// Asks for a popup change; with Toggle, asking for the current popup goes back to the previous one.
    /// </summary>
    public class RequestSwitchPopUpEvent : UIEvent
    {
        public TypeOfPopup TheTypeOfPopupToChangeTo;
        public bool Toggle;
        public RequestSwitchPopUpEvent(TypeOfPopup _theTypeOfPopup, bool _toggle)
        {
            TheTypeOfPopupToChangeTo = _theTypeOfPopup;
            Toggle = _toggle;
        }
    }
}
