/// <summary>
/// A point of the 3D view in homogeneous form (x, y, z, w), for row-vector products with the view
/// transforms (BrushValue): CameraBase turns its position about a centre this way.
/// </summary>
internal struct AngleAxis
{
    private readonly float x;
    private readonly float y;
    private readonly float z;
    private readonly float w;

    public AngleAxis(Vector34 point, float w)
    {
        x = point.X;
        y = point.Y;
        z = point.Z;
        this.w = w;
    }

    private AngleAxis(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static AngleAxis operator *(AngleAxis v, BrushValue m)
    {
        return new AngleAxis(
            v.x * m.M11 + v.y * m.M21 + v.z * m.M31 + v.w * m.M41,
            v.x * m.M12 + v.y * m.M22 + v.z * m.M32 + v.w * m.M42,
            v.x * m.M13 + v.y * m.M23 + v.z * m.M33 + v.w * m.M43,
            v.x * m.M14 + v.y * m.M24 + v.z * m.M34 + v.w * m.M44);
    }

    /// <summary>
    /// The x, y and z parts, as they stand (no division by w).
    /// </summary>
    public Vector34 ToVector3()
    {
        return new Vector34(x, y, z);
    }
}
