/*
 * A zoomable minimap over an orthographic camera, as MinimapMediator drives it.
 */
using UnityEngine;
using System;

namespace WelbeVel.Minimap.Api {

  public interface IMinimap {
    /// <summary>
    /// Raised with the clamped zoom after every resize.
    /// </summary>
    event Action<float> OnResize;

    float MinZoom { get; }
    float MaxZoom { get; }
    float CurrentZoom { get; }
    float NormalZoom { get; }

    void Init();
    void ZoomIn(float steps);
    void ZoomOut(float steps);
    void SetCamera(Camera cam);
    void SetZoom(float min, float max, float normalZoom);
  }
}
