/// <summary>
/// A matrix of doubles, read by row and column (both from 0); its values are copied in once.
/// </summary>
internal abstract class MatrixBase
{
    private readonly double[,] values;

    protected MatrixBase(double[,] values)
    {
        this.values = (double[,])values.Clone();
    }

    public int RowCount => values.GetLength(0);

    public int ColumnCount => values.GetLength(1);

    public double this[int row, int column] => values[row, column];
}
