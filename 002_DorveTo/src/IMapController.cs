/// <summary>
/// Controller that positions and orients view points; rotations are quaternions throughout.
/// </summary>
internal interface IMapController {
    Color2 GetBackground();
    Brush3 GetBrush();
    void Select(IPoint point);
    IPoint GetSelected();
    void SetPosition(IPoint point, DorveTo.Core.Engine.Domain.Navigation.Position position);
    void SetLocation(IPoint point, Vector32 location);
    void SetBackground(Color2 color, float opacity);
    void SetRotation(IPoint point, Quaternion rotation);
    void Place(IPoint point, Vector32 location, Vector33 direction, Angle angle);
    void Center(IPoint point, Vector32 location);
    Quaternion ToRotation(Direction3D direction);
    /// <summary>
    /// amount is the blend factor: 0 gives from and 1 gives to; for example, 0.5 gives the rotation
    /// halfway between.
    /// </summary>
    Quaternion Interpolate(Quaternion from, Quaternion to, double amount);
}
