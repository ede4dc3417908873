/*
 * Selection event for cameras. It adds nothing to SelectIdEvent; its own type is what routes it to
 * camera listeners.
 */
using WelbeVel.Events;

namespace Bus_UI
{
    public class SelectCameraEvent : SelectIdEvent
    {
        public SelectCameraEvent(int _index, bool _addToCurrentSelectedId, bool _stopAtEnd) : base(_index, _addToCurrentSelectedId, _stopAtEnd)
        {

        }
    }
}
