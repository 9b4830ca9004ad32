/// <summary>
/// View properties: field of view, forward, up and right vectors, location, rotation, position,
/// width and height, an optional ray per point, and a frustum per area.
/// </summary>
internal interface IPoint {
    Angle GetFieldOfView();
    Angle GetViewAngle();
    Vector33 GetForward();
    Vector33 GetUp();
    Vector33 GetRight();
    System.Nullable<Measurement2> CreateRay(Point2D point);
    Vector32 GetLocation();
    Quaternion GetRotation();
    DorveTo.Core.Engine.Domain.Navigation.Position GetPosition();
    int GetWidth();
    int GetHeight();
    TetraFacets GetFrustum(Rectangle2 area);
}
