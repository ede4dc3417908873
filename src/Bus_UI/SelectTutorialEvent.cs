/*
 * Selection event for tutorials. Its distinct type alone separates it from other SelectIdEvent
 * kinds.
 */
namespace Bus_UI
{
    public class SelectTutorialEvent : SelectIdEvent
    {
        public SelectTutorialEvent(int _index, bool _addToCurrentSelectedId, bool _stopAtEnd) : base(_index, _addToCurrentSelectedId, _stopAtEnd) { }
    }
}
