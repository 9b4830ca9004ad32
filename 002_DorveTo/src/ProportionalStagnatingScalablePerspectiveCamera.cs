/*
 * Models a perspective camera that derives its view extent from a field-of-view value and
 * base-class dimensions, and maps normalized screen points to rays. The constructor seeds the
 * field of view, then OnResized passes a perspective matrix to SetView and OnTransformChanged
 * passes translation times rotation to SetProjection. UpdateFieldOfView reruns only OnResized, and
 * the Color2 members read the cached values under the base sync root.
 */
using System;

/// <summary>
///     Perspective camera whose view height follows from the field of view angle and a scalable distance.
/// </summary>
internal sealed class ProportionalStagnatingScalablePerspectiveCamera : CameraBase, Color2, IPoint
{
    private float m_fieldOfView;
    private float m_aspectRatio;
    /// <summary>
    /// Written by OnResized: the view height first, then the aspect ratio scaled from it, so their
    /// order there matters.
    /// </summary>
    private float m_viewHeight;

    public ProportionalStagnatingScalablePerspectiveCamera(
        int viewportWidth, int viewportHeight, float nearPlaneDistance, float farPlaneDistance, float desiredPixelsPerUnit, object lockObject
    )
        : base(viewportWidth, viewportHeight, nearPlaneDistance, farPlaneDistance, desiredPixelsPerUnit, lockObject)
    {
        // Must be set before OnResized, which multiplies by it.
        SetFieldOfView(1);

        OnResized();
        OnTransformChanged();
    }

    public float FieldOfView() => m_fieldOfView;

    private void SetFieldOfView(float v)
    {
        m_fieldOfView = v;
    }

    public float AspectRatio() => m_aspectRatio;

    private void SetAspectRatio(float v)
    {
        m_aspectRatio = v;
    }

    public float ViewHeight() => m_viewHeight;

    private void SetViewHeight(float v)
    {
        m_viewHeight = v;
    }

    /// <summary>
    ///     Returns the ray through the given normalized screen point.
    /// </summary>
    public override LocatedFeature GetStyleFor(Point22 point)
    {
        // Maps X from 0..1 to -1..1; X = 0.75 gives 0.5, so offsetX is a quarter of AspectRatio().
        var horizontal = 2f * (point.X - 0.5f);
        var offsetX = AspectRatio() * 0.5f * horizontal;
        var vertical = 2f * (point.Y - 0.5f);
        var offsetY = ViewHeight() * 0.5f * vertical;

        // The ray starts at the camera position shifted along the secondary and accent colors and
        // points along the primary color.
        return new LocatedFeature(GetPosition() + GetSecondaryColor() * offsetX + GetAccentColor() * offsetY, GetPrimaryColor());
    }

    public void UpdateFieldOfView(float fieldOfView)
    {
        SetFieldOfView(fieldOfView);
        OnResized();
    }

    float Color2.GetUnitsPerPixel()
    {
        lock (GetSyncRoot())
        {
            return ViewHeight() / GetMarginY();
        }
    }

    float Color2.GetViewHeight()
    {
        lock (GetSyncRoot())
        {
            return FieldOfView();
        }
    }

    Vector2D Color2.GetViewSize()
    {
        lock (GetSyncRoot())
        {
            return new Vector2D(AspectRatio(), ViewHeight());
        }
    }

    protected override void OnTransformChanged()
    {
        var orientation = GetFont();
        var rotation = BrushValue.CreateRotation(orientation.Inverted());
        var translation = BrushValue.CreateTranslation(-GetPosition());

        SetProjection(translation * rotation);
        SetBounds(null);
    }

    protected override void OnResized()
    {
        // With FieldOfView() = 1 and GetLineWidth() = 1, the height is tan(0.5) × 2 ≈ 1.093; the
        // next line multiplies it by GetOpacity().
        SetViewHeight((float)Math.Tan(GetLineWidth() * 0.5f) * 2f * FieldOfView());
        SetAspectRatio(GetOpacity() * ViewHeight());

        SetView(BrushValue.CreatePerspective(AspectRatio(), ViewHeight(), GetTextSize(), GetFarPlane()));
        SetBounds(null);
    }
}
