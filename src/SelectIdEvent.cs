/*
 * Shared data for index selection events. It carries an index, whether that index is added to the
 * current selection, and whether to stop at the end.
 */
using WelbeVel.Events;

public class SelectIdEvent : UIEvent
{
    public int index;
    public bool addToCurrentSelectedId;
    public bool stopAtEnd;

    public SelectIdEvent(int _index, bool _addToCurrentSelectedId, bool _stopAtEnd)
    {
        index = _index;
        addToCurrentSelectedId = _addToCurrentSelectedId;
        stopAtEnd = _stopAtEnd;
    }
}
