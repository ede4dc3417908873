/*
 * Event that names a scene type to switch to. It derives from BaseEvent directly, not from
 * GameEvent or UIEvent.
 */
using WelbeVel.Events;

namespace Bus_UI
{
    public class RequestSwitchSceneEvent : BaseEvent
    {
        public TypeOfScene theTypeOfScene;

        public RequestSwitchSceneEvent(TypeOfScene _theTypeOfScene)
        {
            theTypeOfScene = _theTypeOfScene;
        }
    }
}
