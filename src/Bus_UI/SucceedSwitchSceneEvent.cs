/*
 * Event that reports which scene type a switch reached. It mirrors the fields of
 * RequestSwitchSceneEvent.
 */
using WelbeVel.Events;

namespace Bus_UI
{
    public class SucceedSwitchSceneEvent : BaseEvent {
        public TypeOfScene theTypeOfScene;

        public SucceedSwitchSceneEvent(TypeOfScene _theTypeOfScene)
        {
            theTypeOfScene = _theTypeOfScene;
        }
    }
}
