/// <summary>
/// Immutable value holding a Vector32 location, a double time and a ColorScheme value, set once by
/// the constructor and read through readonly getters.
/// </summary>
internal struct TimedSample
{
    private readonly Vector32 _location;

    private readonly double _time;

    private readonly ColorScheme _value;

    public TimedSample(Vector32 location, double time, ColorScheme value)
    {
        _location = location;
        _time = time;
        _value = value;
    }

    public readonly Vector32 GetLocation()
    {
        return _location;
    }

    public readonly double GetTime()
    {
        return _time;
    }

    public readonly ColorScheme GetValue()
    {
        return _value;
    }
}
