/*
 * Selection event for garages. It adds no data to SelectIdEvent.
 */
using WelbeVel.Events;

public class SelectGarageEvent : SelectIdEvent
{
    public SelectGarageEvent(int _index, bool _addToCurrentSelectedId, bool _stopAtEnd) : base(_index, _addToCurrentSelectedId, _stopAtEnd)
    {

    }
}
