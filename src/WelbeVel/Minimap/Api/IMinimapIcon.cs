/*
 * An icon on the minimap that scales with the zoom.
 */
namespace WelbeVel.Minimap.Api {

  public interface IMinimapIcon {
    void SetZoomFactor(float zoom);
    void Zoom(float zoom);
  }
}
