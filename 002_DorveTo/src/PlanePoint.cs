/*
 * Represents a line in the plane as an origin and a unit direction, with point projection,
 * perpendicular distance, intersection with another line, and exact or tolerant comparison. Only
 * the constructor normalizes, so default(PlanePoint) keeps an unnormalized default Direction.
 */
using System;

[Serializable]
internal struct PlanePoint : IEquatable<PlanePoint>, IFormattable
{
    public readonly Point2D Origin;
    public readonly UnitVector2 Direction;

    public PlanePoint(Point2D origin, IScaleProvider direction)
    {
        Origin = origin;
        Direction = VectorMath.Normalize(direction);
    }

    public static bool operator == (PlanePoint a, PlanePoint b) => a.Equals(b);

    public static bool operator !=(PlanePoint a, PlanePoint b) => !a.Equals(b);

    /// <summary>
    /// The pair holds the computed point first and the given point second.
    /// </summary>
    public PointPair2 Project(Point2D point) => new PointPair2(Reflect(point), point);

    public Point2D Reflect(Point2D point)
    {
        var offset = VectorMath.Project(GeometryHelper.VectorBetween(Origin, point), Direction);

        return Origin + offset;
    }

    public double DistanceTo(Point2D point) =>
        VectorMath.PerpendicularDistance(GeometryHelper.VectorBetween(Origin, point), Direction);

    public Point2D? IntersectWith(PlanePoint o)
    {
        // Near-parallel lines return null, which also avoids dividing by a cross product near
        // zero.
        if (VectorMath.AreParallel(Direction, o.Direction, 1e-10))
        {
            return null;
        }
        // Origin (0,0) along (1,0), met with origin (2,1) along (0,1), gives t = 2 / 1, so the
        // result is (2,0).
        double t = VectorMath.Cross(GeometryHelper.VectorBetween(Origin, o.Origin), o.Direction) / VectorMath.Cross(Direction, o.Direction);

        return Origin + VectorMath.Scale(Direction, t);
    }

    public bool IsNear(PlanePoint o, double tolerance) =>
        Direction.IsWithin(o.Direction, tolerance) && Origin.IsCloseTo(o.Origin, tolerance);

    /// <summary>
    /// Exact comparison, using the same fields as GetHashCode; IsNear is the tolerant form.
    /// </summary>
    public bool Equals(PlanePoint o) => Direction.Equals(o.Direction) && Origin.Equals(o.Origin);

    public override bool Equals(object o) => o is PlanePoint point && Equals(point);

    public override int GetHashCode() => HashCombiner.Combine(Origin, Direction);

    public override string ToString() => ToString(null, System.Globalization.CultureInfo.InvariantCulture);

    public string ToString(string format, IFormatProvider provider)
    {
        // The resolved template receives the origin and then the direction, each formatted with
        // the same format and provider.
        string template = StringResolver.ResolveString(-1973029594);
        string originFormatted = Origin.ToString(format, provider);
        string directionFormatted = Direction.ToString(format, provider);

        return string.Format(template, originFormatted, directionFormatted);
    }
}
