/// <summary>
/// A time of day in hours and minutes.
/// </summary>
internal sealed class ClockTime
{
    private int _hour;
    private int _minute;

    public void SetTime(int hour, int minute)
    {
        _hour = hour;
        _minute = minute;
    }

    /// <summary>The seconds since midnight.</summary>
    public double GetSeconds() => (_hour * 60 + _minute) * 60d;
}
