/*
 * Game event that tells listeners to set the pause state to the given activity. LoadingScreen
 * raises it around replays.
 */
using WelbeVel.Events;

namespace Bus_UI
{
    public class PauseEvent : GameEvent
    {
        public SetToActivity SetPauseToActivity;
        public PauseEvent(SetToActivity _setPauseToThisActivity)
        {
            SetPauseToActivity = _setPauseToThisActivity;
        }
    }
}
