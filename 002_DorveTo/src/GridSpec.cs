/// <summary>
/// Immutable holder pairing two integers with a PointPair2 source; it only stores and returns them,
/// without validation.
/// </summary>
internal sealed class GridSpec
{
    private readonly int _mFirstValue;
    private readonly int _mSecondValue;
    private readonly PointPair2 _mSource;

    public GridSpec(int firstValue, int secondValue, PointPair2 source)
    {
        _mFirstValue = firstValue;
        _mSecondValue = secondValue;
        _mSource = source;
    }

    public int GetFirstValue() => _mFirstValue;

    public int GetSecondValue() => _mSecondValue;

    public PointPair2 GetSource() => _mSource;
}
