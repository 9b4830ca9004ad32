/// <summary>
/// Camera control: creates orthographic and perspective cameras, sets the active one through an
/// IPoint, and positions, rotates or aims it.
/// </summary>
internal interface IMapController {
    Color2 CreateOrthographicCamera();
    Brush3 CreatePerspectiveCamera();
    void SetActiveCamera(IPoint point);
    IPoint GetViewpoint();
    void SetCameraPosition(IPoint point, DorveTo.Core.Engine.Domain.Navigation.Position position);
    void SetCameraLocation(IPoint point, Vector32 location);
    void SetViewHeight(Color2 camera, float viewHeight);
    void SetCameraRotation(IPoint point, Quaternion rotation);
    /// <summary>
    /// RotateAround takes a location, a Vector33 direction and an Angle.
    /// </summary>
    void RotateAround(IPoint point, Vector32 location, Vector33 direction, Angle angle);
    void LookAt(IPoint point, Vector32 location);
    Quaternion GetLookRotation(Direction3D direction);
    /// <summary>
    /// Slerp blends two quaternions by a double amount, using standard spherical interpolation.
    /// </summary>
    Quaternion Slerp(Quaternion from, Quaternion to, double amount);
}
