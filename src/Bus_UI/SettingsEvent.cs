/*
 * UI event that asks for one type of settings to be set to an activity state. It pairs a
 * SetToActivity value with the TypeOfSettings it applies to.
 */
using WelbeVel.Events;

namespace Bus_UI
{
    public class SettingsEvent : UIEvent
    {
        public SetToActivity SetSettingsToThisActivity;
        public TypeOfSettings TypeOfSettingsToInfluence;
        public SettingsEvent(SetToActivity _activity, TypeOfSettings _typeOfSettings)
        {
            SetSettingsToThisActivity = _activity;
            TypeOfSettingsToInfluence = _typeOfSettings;
        }
    }
}
