/*
 * Event types for the zoom exchange: the request carries nothing, and the reply carries the
 * current orthographic size.
 */
using WelbeVel.Events;

namespace WelbeVel.Minimap.Impl {

  public class CameraZoomRequestEvent : BaseEvent {

  }

  public class CameraZoomEvent : BaseEvent {
    private float size;

    public CameraZoomEvent(float size) {
      this.size = size;
    }

    public float Size {
      get {
        return size;
      }
    }
  }
}
