using System;

/// <summary>
/// Builds planes (<see cref="Facet"/>) and measures and intersects against them.
/// </summary>
internal static class FacetFactory
{
    /// <summary>
    /// The plane through three points, its normal (p1 - p0) x (p2 - p0); throws when the points
    /// lie on one line.
    /// </summary>
    public static Facet Create(Vector32 p0, Vector32 p1, Vector32 p2)
    {
        double ax = p1.X - p0.X, ay = p1.Y - p0.Y, az = p1.Z - p0.Z;
        double bx = p2.X - p0.X, by = p2.Y - p0.Y, bz = p2.Z - p0.Z;
        Direction3D normal = Direction3D.Create(ay * bz - az * by, az * bx - ax * bz, ax * by - ay * bx);
        return new Facet(p0, normal);
    }

    public static Facet FromPoints(Vector32 p0, Vector32 p1, Vector32 p2) => Create(p0, p1, p2);

    /// <summary>
    /// The signed distance of a point from the plane: positive in front, negative behind.
    /// </summary>
    public static double DistanceTo(Facet facet, Vector32 point)
    {
        return (point.X - facet.Origin.X) * facet.Normal.X
            + (point.Y - facet.Origin.Y) * facet.Normal.Y
            + (point.Z - facet.Origin.Z) * facet.Normal.Z;
    }

    /// <summary>
    /// Where a segment crosses the plane; null when both ends lie on one side, and an exception
    /// when the segment runs along the plane.
    /// </summary>
    public static Vector32? Intersect(Facet facet, LineSegment segment, double tolerance)
    {
        double d0 = DistanceTo(facet, segment.start);
        double d1 = DistanceTo(facet, segment.end);
        if (Math.Abs(d0 - d1) <= tolerance)
        {
            throw new ArgumentException("The segment runs along the plane.");
        }
        if ((d0 > 0d && d1 > 0d) || (d0 < 0d && d1 < 0d))
        {
            return null;
        }
        double t = d0 / (d0 - d1);
        return new Vector32(
            segment.start.X + t * (segment.end.X - segment.start.X),
            segment.start.Y + t * (segment.end.Y - segment.start.Y),
            segment.start.Z + t * (segment.end.Z - segment.start.Z));
    }

    /// <summary>
    /// Where the line of a ray meets the plane, on either side of its origin; null when the ray
    /// runs along the plane (within the tolerance).
    /// </summary>
    public static Vector32? IntersectRay(Facet facet, Measurement2 ray, double tolerance)
    {
        double along = ray.Bounds.X * facet.Normal.X + ray.Bounds.Y * facet.Normal.Y + ray.Bounds.Z * facet.Normal.Z;
        if (Math.Abs(along) <= tolerance)
        {
            return null;
        }
        double t = -DistanceTo(facet, ray.Origin) / along;
        return new Vector32(
            ray.Origin.X + t * ray.Bounds.X,
            ray.Origin.Y + t * ray.Bounds.Y,
            ray.Origin.Z + t * ray.Bounds.Z);
    }

    /// <summary>
    /// A direction projected into the plane, as a ray from the plane's origin; throws when the
    /// direction is the plane's normal, which leaves nothing in the plane.
    /// </summary>
    public static Measurement2 ProjectDirection(Facet facet, IPoint3D direction)
    {
        double along = direction.X * facet.Normal.X + direction.Y * facet.Normal.Y + direction.Z * facet.Normal.Z;
        Direction3D inPlane = Direction3D.Create(
            direction.X - along * facet.Normal.X,
            direction.Y - along * facet.Normal.Y,
            direction.Z - along * facet.Normal.Z);
        return new Measurement2(facet.Origin, inPlane);
    }
}
