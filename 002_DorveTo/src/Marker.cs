using System;

/// <summary>
/// A position with a level and a speed.
/// </summary>
internal sealed class Marker
{
    internal Point2D4 position;
    internal int level;
    internal double speed;

    /// <summary>
    /// Creates a Marker at the given coordinates.
    /// </summary>
    /// <param name="x">The X component of the coordinate.</param>
    /// <param name="y">The Y component of the coordinate.</param>
    /// <param name="level">The level of the marker.</param>
    /// <param name="speed">The speed of the marker.</param>
    public Marker(double x, double y, int level, double speed)
    {
        // The constructor takes any speed, including negative values; only SetSpeed checks the
        // range.
        this.position = new Point2D4(x, y);
        this.level = level;
        this.speed = speed;
    }
    /// <summary>
    /// Gets the speed of this marker.
    /// </summary>
    /// <returns>The speed of this marker.</returns>
    public double GetSpeed() { return this.speed; }

    /// <summary>
    /// Sets the speed of this marker.
    /// </summary>
    /// <param name="value">The speed of this marker. Must be non-negative</param>
    public void SetSpeed(double value)
    {
        // NaN fails this comparison, so it is stored without an error.
        if (value < 0)
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973029057));
        }
        
        this.speed = value;
    }
}
