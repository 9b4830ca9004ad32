using System;

/// <summary>
/// Conversions between the plan and space point types, and the distances, differences, directions
/// and angles between points that the geometry code builds on. "Plan" works on X and Y alone.
/// </summary>
internal static class GeometryHelper
{
    // Conversions

    public static Point2D ToPoint2D(Vector32 point) => new Point2D(point.X, point.Y);

    public static Point2D ToPoint2D(Point2D4 point) => new Point2D(point.X, point.Y);

    public static Point2D ToPoint2D(Vector2D vector) => new Point2D(vector.X, vector.Y);

    public static Point2D To2D(Vector32 point) => ToPoint2D(point);

    public static Point2D ToPlanarPoint(Vector32 point) => ToPoint2D(point);

    public static Point2D ToPoint(Vector32 point) => ToPoint2D(point);

    public static Point2D ToVertex(Vector32 point) => ToPoint2D(point);

    public static Vector32 ToVector(Point2D point, double z) => new Vector32(point.X, point.Y, z);

    public static Vector33 ToVector(Vector32 point) => new Vector33(point.X, point.Y, point.Z);

    public static Vector32 To3D(Point2D point, double z) => ToVector(point, z);

    public static Vector32 ToVector32(Point2D point, double z) => ToVector(point, z);

    public static Vector32 ToVector3(Point2D point, double z) => ToVector(point, z);

    public static Vector32 WithElevation(Point2D point, double z) => ToVector(point, z);

    /// <summary>
    /// The same plan position at another height.
    /// </summary>
    public static Vector32 WithZ(Vector32 point, double z) => new Vector32(point.X, point.Y, z);

    // Distances

    public static double Distance(Point2D a, Point2D b)
    {
        double dx = b.X - a.X, dy = b.Y - a.Y;
        return Math.Sqrt(dx * dx + dy * dy);
    }

    public static double Distance(Vector32 a, Vector32 b) => Math.Sqrt(DistanceSquared(a, b));

    public static double GetDistance(Vector32 a, Vector32 b) => Distance(a, b);

    public static double GetDistance(Point2D a, Point2D b) => Distance(a, b);

    public static double DistanceSquared(Vector32 a, Vector32 b)
    {
        double dx = b.X - a.X, dy = b.Y - a.Y, dz = b.Z - a.Z;
        return dx * dx + dy * dy + dz * dz;
    }

    /// <summary>
    /// The plan distance between two points, their heights left out.
    /// </summary>
    public static double PlanDistance(Vector32 a, Vector32 b) => Distance(ToPoint2D(a), ToPoint2D(b));

    public static double PlanDistance(Point2D a, Point2D b) => Distance(a, b);

    public static bool AreClose(Point2D a, Point2D b, double tolerance) => Distance(a, b) <= tolerance;

    public static bool AreClose(Vector32 a, Vector32 b, double tolerance) => Distance(a, b) <= tolerance;

    public static bool AreNear(Vector32 a, Vector32 b, double tolerance) => Distance(a, b) <= tolerance;

    public static bool AreNear(Point2D a, Point2D b, double tolerance) => Distance(a, b) <= tolerance;

    public static bool IsNear(Point2D a, Point2D b, double tolerance) => Distance(a, b) <= tolerance;

    // Differences

    /// <summary>
    /// The vector from the first point to the second.
    /// </summary>
    public static Vector33 VectorBetween(Vector32 from, Vector32 to) => new Vector33(to.X - from.X, to.Y - from.Y, to.Z - from.Z);

    public static Vector2D VectorBetween(Point2D from, Point2D to) => new Vector2D(to.X - from.X, to.Y - from.Y);

    public static Vector33 Vector(Vector32 from, Vector32 to) => VectorBetween(from, to);

    public static Vector33 GetVector(Vector32 from, Vector32 to) => VectorBetween(from, to);

    public static Vector33 GetOffset(Vector32 from, Vector32 to) => VectorBetween(from, to);

    public static Vector33 Difference(Vector32 from, Vector32 to) => VectorBetween(from, to);

    public static Vector2D Difference(Point2D from, Point2D to) => VectorBetween(from, to);

    public static Point2D Midpoint(Point2D a, Point2D b) => new Point2D((a.X + b.X) / 2d, (a.Y + b.Y) / 2d);

    public static Vector32 Midpoint(Vector32 a, Vector32 b) => new Vector32((a.X + b.X) / 2d, (a.Y + b.Y) / 2d, (a.Z + b.Z) / 2d);

    public static Vector32 GetMidPoint(Vector32 a, Vector32 b) => Midpoint(a, b);

    public static Vector32 GetMidpoint(Vector32 a, Vector32 b) => Midpoint(a, b);

    // Directions and angles

    /// <summary>
    /// The plan direction from the first point to the second; throws when they meet.
    /// </summary>
    public static UnitVector2 Direction(Point2D from, Point2D to) => UnitVector2.Normalized(to.X - from.X, to.Y - from.Y);

    /// <summary>
    /// The plan direction from the first point to the second, or null when they meet.
    /// </summary>
    public static UnitVector2? GetDirection(Point2D from, Point2D to) => UnitVector2.TryNormalize(to.X - from.X, to.Y - from.Y);

    public static Direction3D DirectionBetween(Vector32 from, Vector32 to) => Direction3D.Create(to.X - from.X, to.Y - from.Y, to.Z - from.Z);

    /// <summary>
    /// The angle of the line from the first point to the second above the horizontal.
    /// </summary>
    public static Angle GetInclination(Vector32 from, Vector32 to) => Angle.FromRadians(Math.Atan2(to.Z - from.Z, PlanDistance(from, to)));

    public static Angle GetSlopeAngle(Vector32 from, Vector32 to) => GetInclination(from, to);

    /// <summary>
    /// Height change per plan distance from the first point to the second.
    /// </summary>
    public static double GetSlope(Vector32 from, Vector32 to) => (to.Z - from.Z) / PlanDistance(from, to);

    /// <summary>
    /// The bearing of the second point from the first, clockwise from north (the Y axis).
    /// </summary>
    public static Angle GetAzimuth(Vector32 from, Vector32 to)
    {
        double angle = Math.Atan2(to.X - from.X, to.Y - from.Y);
        return Angle.FromRadians(angle < 0d ? angle + 2d * Math.PI : angle);
    }

    public static Angle GetBearing(Vector32 from, Vector32 to) => GetAzimuth(from, to);

    /// <summary>
    /// True when three plan points lie on one line.
    /// </summary>
    public static bool AreCollinear(Point2D a, Point2D b, Point2D c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X) == 0d;

    /// <summary>
    /// The plan position rounded to four decimals, so nearby points share one key.
    /// </summary>
    public static Point2D Quantize(Vector32 point) => new Point2D(Math.Round(point.X, 4), Math.Round(point.Y, 4));
}
