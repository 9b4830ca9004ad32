/// <summary>
/// Builds view and projection matrices from the camera state whenever either changes.
/// </summary>
internal sealed class PositionOverlay : CameraBase, Brush3, IPoint
{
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
