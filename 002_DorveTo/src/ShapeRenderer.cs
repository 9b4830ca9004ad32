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
    /// The factory hands the position in as scale, the orientation as translation and the size as
    /// rotation; the matrix reads each as what it is.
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
        // The marker is sized, then turned, then moved to its position (row vectors: A * B
        // applies A first).
        var matrix = BrushValue.CreateScale(GetRotation()) *
                     BrushValue.CreateRotation(GetTranslation()) *
                     BrushValue.CreateTranslation(GetScale());

        SetMatrixValues(Matrix4Extensions.ToFloatArray(matrix));
    }
}
