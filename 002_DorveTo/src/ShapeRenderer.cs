using Color = DorveTo.Core.Common.Toolkit.Color.Color;

#pragma warning disable CS1591

/// <summary>
/// An immutable marker whose transform is computed once at construction. Changing a component
/// requires a new instance.
/// </summary>
internal sealed class ShapeRenderer : IMarkerShape
{
    private readonly bool isVisible;
    private readonly MarkerKind style;
    private readonly Color? color;
    private readonly Vector34 scale;
    /// <summary>
    /// This field is the orientation (a quaternion) although it is named translation, and
    /// rotation below is the offset; the matrix reads each as what it is.
    /// </summary>
    private readonly Quaternion2 translation;
    private readonly Vector34 rotation;
    private float[] matrixValues;
    private readonly MeshDataBase bounds;
    public ShapeRenderer(Vector34 scale, Quaternion2 translation, Vector34 rotation, bool isVisible, MarkerKind style, Color? color, MeshDataBase bounds)
    {
        this.scale = scale;
        this.translation = translation;
        this.rotation = rotation;
        this.isVisible = isVisible;
        this.style = style;
        this.color = color;
        this.bounds = bounds;
        UpdateMatrix();
    }
    public bool IsVisible
    {
        get
        {
            return isVisible;
        }
    }
    public MarkerKind GetStyle()
    {
        return style;
    }
    public Color? Color
    {
        get
        {
            return color;
        }
    }
    public Vector34 GetScale()
    {
        return scale;
    }
    public Quaternion2 GetTranslation()
    {
        return translation;
    }
    public Vector34 GetRotation()
    {
        return rotation;
    }
    public float[] GetMatrixValues()
    {
        return matrixValues;
    }
    private void SetMatrixValues(float[] values)
    {
        matrixValues = values;
    }
    public MeshDataBase GetBounds()
    {
        return bounds;
    }
    private void UpdateMatrix()
    {
        // The factors are multiplied in the order rotation, translation, scale. Matrix products
        // don't commute, so reordering the factors changes the resulting placement.
        var matrix = BrushValue.CreateRotation(GetTranslation()) *
                     BrushValue.CreateTranslation(GetRotation()) *
                     BrushValue.CreateScale(GetScale());

        SetMatrixValues(Matrix4Extensions.ToFloatArray(matrix));
    }
}
