/// <summary>
/// Grid cell that also carries an integer lower and upper bound. The constructor routes both values
/// through the internal setters, which store them as given, so only code in the same assembly can
/// change them afterwards.
/// </summary>
internal sealed class BoundedRange : GridCell
{
    private int lowerBound;
    private int upperBound;

    public BoundedRange(int row, int column, int lower, int upper) : base(row, column)
    {
        SetLowerBound(lower);
        SetUpperBound(upper);
    }

    public int GetLowerBound()
    {
        return lowerBound;
    }

    internal void SetLowerBound(int value)
    {
        lowerBound = value;
    }

    public int GetUpperBound()
    {
        return upperBound;
    }

    internal void SetUpperBound(int value)
    {
        upperBound = value;
    }
}
