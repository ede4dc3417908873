/*
 * Scales an icon's transform uniformly to the zoom level times its own factor, so icons grow in
 * step with the camera's orthographic size.
 */
using UnityEngine;
using WelbeVel.Minimap.Api;

namespace WelbeVel.Minimap.Impl {

  public class MinimapIcon : MonoBehaviour, IMinimapIcon {
    private Transform target;
    private float zoomFactor;

    public float ZoomFactor {
      get {
        return zoomFactor;
      }
    }

    private void Awake() {
      target = GetComponent<Transform>();
    }

    public void Zoom(float zoom) {
      if (target != null) {
        // Example: with zoom 250 and factor 0.1, the scale becomes (25, 25, 25).
        target.localScale = Vector3.one * (zoom * zoomFactor);
      }
    }

    public void SetZoomFactor(float zoom) {
      zoomFactor = zoom;
    }
  }
}
