/// <summary>
/// Reads a matrix by columns: the first three columns give the X, Y and Z axes, and the fourth
/// gives the translation, returned either as a point or as a vector.
/// </summary>
internal sealed class TransformMatrix : MatrixBase
{
    public TransformMatrix(double[,] values)
        : base(values)
    {
    }

    public Vector33 GetXAxis()
    {
        return new Vector33(this[0, 0], this[1, 0], this[2, 0]);
    }

    public Vector33 GetYAxis()
    {
        return new Vector33(this[0, 1], this[1, 1], this[2, 1]);
    }

    public Vector33 GetZAxis()
    {
        return new Vector33(this[0, 2], this[1, 2], this[2, 2]);
    }

    public Vector32 GetTranslationPoint()
    {
        return new Vector32(this[0, 3], this[1, 3], this[2, 3]);
    }

    public Vector33 GetTranslationVector()
    {
        return new Vector33(this[0, 3], this[1, 3], this[2, 3]);
    }
}
