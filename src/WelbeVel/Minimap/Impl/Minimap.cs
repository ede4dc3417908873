/*
 * Holds the zoom limits and the current level of an orthographic camera. Every change goes through
 * Resize, which clamps the level to the min–max range, writes it as the camera's orthographic size
 * and raises OnResize with the clamped value. SetCamera and SetZoom must run before Init or any
 * zoom call, because Resize does nothing while no camera is set.
 */
using UnityEngine;
using System;
using WelbeVel.Minimap.Api;

namespace WelbeVel.Minimap.Impl {

  public class Minimap : MonoBehaviour, IMinimap {
    private Camera cam;
    private float minZoom = 30;
    private float maxZoom = 500;
    private float currentZoom = 1;
    private float normalZoom = 250;

    public event Action<float> OnResize;

    public float MinZoom {
      get {
        return minZoom;
      }
    }

    public float MaxZoom {
      get {
        return maxZoom;
      }
    }

    public float CurrentZoom {
      get {
        return currentZoom;
      }
    }

    public float NormalZoom {
      get {
        return normalZoom;
      }
    }

    private void Resize() {
      if (cam == null) {
        return;
      }

      // Example: at 480 with a max of 500, ZoomOut(50) gives 530, which is clamped here to 500.
      currentZoom = Mathf.Clamp(currentZoom, minZoom, maxZoom);
      cam.orthographicSize = currentZoom;
      Resized();
    }

    private void Resized() {
      if (OnResize != null) {
        OnResize(currentZoom);
      }
    }

    public void Init() {
      Resize();
    }

    public void ZoomOut(float steps) {
      currentZoom += steps;
      Resize();
    }

    public void ZoomIn(float steps) {
      currentZoom -= steps;
      Resize();
    }

    public void ResetZoom() {
      currentZoom = normalZoom;
      Resize();
    }

    public void SetZoom(float min, float max, float normalZoom) {
      minZoom = min;
      maxZoom = max;
      this.normalZoom = normalZoom;
      currentZoom = normalZoom;
    }


    public void SetCamera(Camera cam) {
      this.cam = cam;
    }
  }
}
