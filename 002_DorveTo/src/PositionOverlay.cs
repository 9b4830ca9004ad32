/// <summary>
/// Builds view and projection matrices from the camera state whenever either changes.
/// </summary>
internal sealed class PositionOverlay : CameraBase, Brush3, IPoint
{
    public PositionOverlay(int viewportWidth, int viewportHeight, float verticalFieldOfView, float nearPlaneDistance, float farPlaneDistance, object lockObject)
        : base(viewportWidth, viewportHeight, verticalFieldOfView, nearPlaneDistance, farPlaneDistance, lockObject)
    {
        OnResized();
        OnTransformChanged();
    }

    /// <summary>
    /// Returns the ray from the camera through the given normalized screen point (0..1 on each
    /// axis, 0.5 the centre): the rays spread by the vertical field of view and the aspect ratio.
    /// </summary>
    public override LocatedFeature GetStyleFor(Point22 point)
    {
        float halfHeight = (float)System.Math.Tan(GetLineWidth() * 0.5f);
        float halfWidth = halfHeight * GetOpacity();
        var direction = GetPrimaryColor() + GetSecondaryColor() * (halfWidth * 2f * (point.X - 0.5f)) + GetAccentColor() * (halfHeight * 2f * (point.Y - 0.5f));
        return new LocatedFeature(GetPosition(), direction.Normalized());
    }

    protected override void OnTransformChanged()
    {
        Quaternion2 orientation = GetFont();
        // The view undoes the camera: translate by minus the position, then apply the inverse
        // orientation.
        BrushValue rotation = BrushValue.CreateRotation(orientation.Inverted());
        BrushValue translation = BrushValue.CreateTranslation(-GetPosition());
        SetProjection(translation * rotation);
        // Bounds are cleared so they are rebuilt from the new matrices.
        SetBounds(null);
    }

    protected override void OnResized()
    {
        SetView(BrushValue.CreatePerspective(GetLineWidth(), GetOpacity(), GetTextSize(), GetFarPlane()));
        SetBounds(null);
    }
}
