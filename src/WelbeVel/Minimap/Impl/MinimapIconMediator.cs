/*
 * Connects one icon to the zoom events. On enable it passes the inspector factor to the icon,
 * subscribes to zoom events and raises a request, so the current level can arrive without waiting
 * for the next change. The icon rescales only while this component is enabled.
 */
using UnityEngine;
using WelbeVel.Minimap.Api;
using WelbeVel.Events;

namespace WelbeVel.Minimap.Impl {

  public class MinimapIconMediator : MonoBehaviour {
    private IMinimapIcon minimapIcon;
    public float ZoomFactor = 1f;

    private void OnEnable() {
      minimapIcon = GetComponent<MinimapIcon>();
      minimapIcon.SetZoomFactor(ZoomFactor);
      EventSystem.Instance.AddListener<CameraZoomEvent>(OnCameraResizeEvent);
      EventSystem.Instance.Raise(new CameraZoomRequestEvent());
    }

    private void OnDisable() {
      EventSystem.Instance.RemoveListener<CameraZoomEvent>(OnCameraResizeEvent);
    }

    private void OnCameraResizeEvent(CameraZoomEvent evt) {
      minimapIcon.Zoom(evt.Size);
    }
  }
}
