/*
 * Event data carrying one strictly positive interval; the constructor and the internal setter both
 * throw ArgumentOutOfRangeException for zero or negative values.
 */
using System;

internal sealed class IntervalEventArgs : EventArgs
{
    private double _value;

    public IntervalEventArgs(double value)
    {
        SetInterval(value);
    }

    public double GetInterval()
    {
        return _value;
    }

    internal void SetInterval(double value)
    {
        if (value <= 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        _value = value;
    }
}
