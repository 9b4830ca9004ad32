/// <summary>
/// A 4x4 matrix of doubles, given row by row.
/// </summary>
internal sealed class Matrix4D : MatrixBase
{
    public Matrix4D(
        double m11, double m12, double m13, double m14,
        double m21, double m22, double m23, double m24,
        double m31, double m32, double m33, double m34,
        double m41, double m42, double m43, double m44)
        : base(new double[,]
        {
            { m11, m12, m13, m14 },
            { m21, m22, m23, m24 },
            { m31, m32, m33, m34 },
            { m41, m42, m43, m44 },
        })
    {
    }
}
