using WelbeVel.Events;

namespace Bus_UI
{
    /// <summary>
    /// Asks to show or hide a popup; Toggle says which.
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
