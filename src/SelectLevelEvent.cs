/*
 * Level selection that also carries the scene type and panel type to go to once the level is
 * chosen.
 */
using Bus_UI;

public class SelectLevelEvent : SelectIdEvent
{
    public TypeOfScene GoToScene;
    public TypeOfPanel GoToPanel;
    public SelectLevelEvent(int _index, bool _addToCurrentSelectedId, bool _stopAtEnd, TypeOfScene _goToScene, TypeOfPanel _goToPanel) : base(_index, _addToCurrentSelectedId, _stopAtEnd)
    {
        GoToScene = _goToScene;
        GoToPanel = _goToPanel;
    }
}
