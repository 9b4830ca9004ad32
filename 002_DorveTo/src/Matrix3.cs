/// <summary>
/// A 3x3 matrix, such as a rotation; it turns a column vector when multiplied from the left.
/// </summary>
internal sealed class Matrix3 : MatrixBase
{
    public Matrix3(double[,] values)
        : base(values)
    {
    }
}
