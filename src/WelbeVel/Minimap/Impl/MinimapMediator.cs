/*
 * Connects the minimap to the scene. Awake reads the inspector limits, and optionally a saved
 * level from PlayerPrefs, then configures the Minimap on the same object; Start applies the first
 * resize. While enabled, it routes button clicks to fixed-step zoom calls, turns each resize into
 * a game-wide CameraZoomEvent, and answers icons' zoom requests with the current level.
 */
using UnityEngine;
using WelbeVel.Minimap.Api;
using UnityEngine.UI;
using WelbeVel.Events;

namespace WelbeVel.Minimap.Impl {

  public class MinimapMediator : MonoBehaviour {
    private const string playerPrefsSaveKey = "CurrentZoomSave";

    private IMinimap minimap;
    private bool isEnabled;

    public bool DEBUG;
    public bool SaveCurrentZoom;

    public Button ZoomInButton;
    public Button ZoomOutButton;

    public Camera Camera;
    public float MinZoom = 30;
    public float MaxZoom = 500;
    public float CurrentZoom = 1;
    public float NormalZoom = 250;

    public float ZoomSteps = 50;

    /// <summary>
    /// Returns 0 when nothing is stored; SetMinimap checks HasKey first, so this default is never
    /// used as a zoom.
    /// </summary>
    public float CurrentZoomSave {
      get {
        return PlayerPrefs.GetFloat(playerPrefsSaveKey, 0);
      }
      set {
        PlayerPrefs.SetFloat(playerPrefsSaveKey, value);
      }
    }

    private void Awake() {
      minimap = GetComponent<Impl.Minimap>();
      SetMinimap();
    }

    private void Start() {
      minimap.Init();
    }

    private void OnEnable() {
      EventSystem.Instance.AddListener<CameraZoomRequestEvent>(OnCameraZoomRequest);
      minimap.OnResize += onCameraResize;
      ZoomInButton.onClick.AddListener(ZoomIn);
      ZoomOutButton.onClick.AddListener(ZoomOut);
    }

    private void OnDisable() {
      EventSystem.Instance.RemoveListener<CameraZoomRequestEvent>(OnCameraZoomRequest);
      minimap.OnResize -= onCameraResize;
      ZoomInButton.onClick.RemoveListener(ZoomIn);
      ZoomOutButton.onClick.RemoveListener(ZoomOut);
    }

    /// <summary>
    /// Runs only after a clamped resize, so the broadcast and saved values always lie within the
    /// limits.
    /// </summary>
    private void onCameraResize(float zoom) {
      EventSystem.Instance.Raise(new CameraZoomEvent(zoom));
      if (SaveCurrentZoom) {
        CurrentZoomSave = zoom;
      }
      if (DEBUG) {
        DebugValues();
      }
    }

    private void ZoomOut() {
      minimap.ZoomOut(ZoomSteps);
    }

    private void ZoomIn() {
      minimap.ZoomIn(ZoomSteps);
    }

    private void SetMinimap() {
      float currentZoom = NormalZoom;

      // Without saving, or with no stored key, the level starts at NormalZoom; a stored value is
      // applied as it is and clamped on the first Resize.
      if (SaveCurrentZoom) {
        if (PlayerPrefs.HasKey(playerPrefsSaveKey)) {
          currentZoom = CurrentZoomSave;
        }
        else {
          currentZoom = NormalZoom;
        }
      }

      minimap.SetCamera(Camera);
      minimap.SetZoom(MinZoom, MaxZoom, currentZoom);
    }

    /// <summary>
    /// Copies the minimap's live values back into the public fields so they appear in the
    /// inspector.
    /// </summary>
    private void DebugValues() {
      MinZoom = minimap.MinZoom;
      MaxZoom = minimap.MaxZoom;
      CurrentZoom = minimap.CurrentZoom;
      NormalZoom = minimap.NormalZoom;
    }

    private void OnCameraZoomRequest(CameraZoomRequestEvent evt) {
      float currentZoom = minimap.CurrentZoom;
      EventSystem.Instance.Raise(new CameraZoomEvent(currentZoom));
    }
  }
}
