/// <summary>
/// Exposes view state as zoom, level, boolean flags and 2D points, transforms a Point2D, and tests
/// an InputAction three ways.
/// </summary>
internal interface ICameraState
{
    double GetZoom();
    int GetLevel();
    bool IsLocked();
    bool IsReady();
    Point2D GetOrigin();
    Vector2D GetDirection();
    Point2D GetCenter();
    bool IsEnabled();
    bool IsSelected();
    Point2D Transform(Point2D point);
    bool Contains(InputAction action);
    bool Overlaps(InputAction action);
    bool Intersects(InputAction action);
}
