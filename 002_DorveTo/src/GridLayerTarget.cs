/// <summary>
/// Receives an overlay origin, an x and y offset and an integer zoom level. It tracks InputAction
/// sources through add and remove, and is switched by Activate, Deactivate and SetVisible.
/// </summary>
internal interface GridLayerTarget
{
    void SetOverlayParams(
        Point2D origin);
    void SetOffset(
        double x,
        double y);
    void SetZoomLevel(
        int level);
    void AddSource(
        InputAction source);
    void RemoveSource(
        InputAction source);
    void Activate();
    void Deactivate();
    void SetVisible(
        bool visible);
}
