using System;

/// <summary>
/// Plan-vector arithmetic on anything with X and Y (Vector2D, UnitVector2): dot and cross
/// products, scaling, projections, normalizing, rotations and the angles between two vectors.
/// The callers name several operations under more than one name; each name here hands on to one
/// implementation.
/// </summary>
internal static class VectorMath
{
    // Products

    /// <summary>Dot product a·b.</summary>
    public static double Dot(IScaleProvider a, IScaleProvider b) => a.GetScaleX() * b.GetScaleX() + a.GetScaleY() * b.GetScaleY();

    public static double DotProduct(IScaleProvider a, IScaleProvider b) => Dot(a, b);

    /// <summary>
    /// Z of the cross product a×b: positive when b turns counter-clockwise from a, negative when
    /// clockwise, zero when they are parallel.
    /// </summary>
    public static double Cross(IScaleProvider a, IScaleProvider b) => a.GetScaleX() * b.GetScaleY() - a.GetScaleY() * b.GetScaleX();

    public static double CrossProduct(IScaleProvider a, IScaleProvider b) => Cross(a, b);

    // Scaling and projection

    public static Vector2D Scale(IScaleProvider v, double factor) => new Vector2D(v.GetScaleX() * factor, v.GetScaleY() * factor);

    public static Vector2D Multiply(IScaleProvider v, double factor) => Scale(v, factor);

    /// <summary>The part of v along the direction: (v·d) d.</summary>
    public static Vector2D Project(IScaleProvider v, UnitVector2 direction) => Scale(direction, Dot(v, direction));

    /// <summary>How far v ends from the line through its start along the direction.</summary>
    public static double PerpendicularDistance(IScaleProvider v, UnitVector2 direction) => Math.Abs(Cross(direction, v));

    public static Vector33 ToVector3D(IScaleProvider v, double z) => new Vector33(v.GetScaleX(), v.GetScaleY(), z);

    // Directions

    /// <summary>
    /// The direction of v; throws ArgumentException for a zero vector, as UnitVector2.Normalized
    /// does.
    /// </summary>
    public static UnitVector2 Normalize(IScaleProvider v) => UnitVector2.Normalized(v.GetScaleX(), v.GetScaleY());

    public static UnitVector2 ToCoordinate(IScaleProvider v) => Normalize(v);

    /// <summary>The direction halfway between two directions: their normalized sum.</summary>
    public static UnitVector2 Average(UnitVector2 a, UnitVector2 b) => Normalize(a + b);

    public static UnitVector2 Midpoint(UnitVector2 a, UnitVector2 b) => Average(a, b);

    /// <summary>True when the two directions differ by no more than the tolerance, either way round.</summary>
    public static bool AreParallel(IScaleProvider a, IScaleProvider b, double tolerance)
    {
        var da = Normalize(a);
        var db = Normalize(b);
        return Math.Abs(Cross(da, db)) <= tolerance;
    }

    /// <summary>v turned by the angle: clockwise when clockwise is true, else counter-clockwise.</summary>
    public static Vector2D Rotate(IScaleProvider v, Angle angle, bool clockwise)
    {
        double radians = clockwise ? -angle.Ordinate : angle.Ordinate;
        double cos = Math.Cos(radians);
        double sin = Math.Sin(radians);
        return new Vector2D(v.GetScaleX() * cos - v.GetScaleY() * sin, v.GetScaleX() * sin + v.GetScaleY() * cos);
    }

    // Angles

    /// <summary>The angle between two vectors, from 0 to 180 degrees.</summary>
    public static Angle AngleBetween(IScaleProvider a, IScaleProvider b) => Angle.FromRadians(Math.Abs(Math.Atan2(Cross(a, b), Dot(a, b))));

    public static Angle GetAngle(IScaleProvider a, IScaleProvider b) => AngleBetween(a, b);

    /// <summary>
    /// The turn from a to b in the given sense (clockwise when clockwise is true), from 0 up to
    /// but not including 360 degrees.
    /// </summary>
    public static Angle DirectedAngleTo(IScaleProvider from, IScaleProvider to, bool clockwise)
    {
        double counterClockwise = Math.Atan2(Cross(from, to), Dot(from, to));
        double turn = clockwise ? -counterClockwise : counterClockwise;
        if (turn < 0d)
        {
            turn += 2d * Math.PI;
        }
        return Angle.FromRadians(turn);
    }
}
