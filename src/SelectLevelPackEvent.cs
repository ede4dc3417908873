/*
 * Level pack selection with an extra IsNull flag on top of the index data in SelectIdEvent.
 */
using UnityEngine;
using Bus_UI;

public class SelectLevelPackEvent : SelectIdEvent
{
    public bool IsNull;

    public SelectLevelPackEvent(bool _isNull, int _index, bool addToCurrentId, bool _stopAtEnd) : base(_index, addToCurrentId, _stopAtEnd)
    {
        IsNull = _isNull;
    }
}
