/// <summary>
/// Immutable holder for a minimum, maximum, step, offset and tolerance, set once through the
/// internal constructor and read back through properties and getter methods.
/// </summary>
internal sealed class Range2
{
    private readonly double _minimum;
    private readonly double _maximum;
    private readonly double _step;
    private readonly double _offset;
    private readonly double _tolerance;

    internal Range2(double minimum, double maximum, double step, double offset, double tolerance)
    {
        // No checks are made, so minimum may exceed maximum and step may be zero or negative.
        _minimum = minimum;
        _maximum = maximum;
        _step = step;
        _offset = offset;
        _tolerance = tolerance;
    }

    public double Minimum => _minimum;

    public double Maximum => _maximum;

    public double GetStep() => _step;

    public double GetOffset() => _offset;

    public double GetTolerance() => _tolerance;
}
