/*
 * Extension helpers for 2D segments (PointPair2) and 3D segments (LineSegment). They put endpoints
 * in a canonical order and turn segments into polylines, midpoints or 2D projections. They also
 * project points, intersect segments through their infinite lines, and find closest point pairs,
 * clamped or not. Intersection and closest-point code first rules out parallel bearings, because
 * the line formulas divide by a term that vanishes for parallel directions. BuildSegmentIndex
 * sizes a grid-like index from the bounds of all segment endpoints and adds each segment to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class GeometryExtensions3
{
    /// <summary>
    /// Orders endpoints by Y, then by X: (0,1)-(5,0) gives false because 1 &gt; 0, and (0,0)-(2,0)
    /// gives true. Equal endpoints give false.
    /// </summary>
    public static bool IsStartBeforeEnd(PointPair2 segment)
    {
        return segment.Start.Y < segment.End.Y ||
               (segment.Start.Y == segment.End.Y && segment.Start.X < segment.End.X);
    }

    /// <summary>
    /// Same lexicographic test in 3D, comparing Z first, then Y, then X.
    /// </summary>
    public static bool IsStartBeforeEnd3D(LineSegment segment)
    {
        return segment.start.Z < segment.end.Z ||
               (segment.start.Z == segment.end.Z && segment.start.Y < segment.end.Y) ||
               (segment.start.Z == segment.end.Z && segment.start.Y == segment.end.Y && segment.start.X < segment.end.X);
    }

    /// <summary>
    /// Lets a segment given in either direction map to one form; a zero-length segment comes back
    /// swapped, which leaves it unchanged.
    /// </summary>
    public static PointPair2 NormalizeSegment(PointPair2 segment)
    {
        if (IsStartBeforeEnd(segment))
        {
            return segment;
        }
        return new PointPair2(segment.End, segment.Start);
    }

    public static LineSegment NormalizeSegment3D(LineSegment segment)
    {
        if (IsStartBeforeEnd3D(segment))
        {
            return segment;
        }
        return new LineSegment(segment.end, segment.start);
    }

    public static ItemList ToPolyline3D(this LineSegment segment)
    {
        List<Vector32> points = new List<Vector32>();
        points.Add(segment.start);
        points.Add(segment.end);
        return new ItemList(points);
    }

    public static ReadOnlyFrameList ToPolyline(this PointPair2 segment)
    {
        List<Point2D> points = new List<Point2D>();
        points.Add(segment.Start);
        points.Add(segment.End);
        return new ReadOnlyFrameList(points);
    }

    public static PointPair2 ProjectTo2D(this LineSegment segment)
    {
        return new PointPair2(GeometryHelper.To2D(segment.start), GeometryHelper.To2D(segment.end));
    }

    /// <summary>
    /// Returns a new list on each call, so callers may change it freely.
    /// </summary>
    public static IList<Point2D> GetEndpoints(this PointPair2 segment)
    {
        List<Point2D> points = new List<Point2D>();
        points.Add(segment.Start);
        points.Add(segment.End);
        return points;
    }

    public static Point2D Midpoint(this PointPair2 segment)
    {
        return GeometryHelper.Midpoint(segment.Start, segment.End);
    }

    public static Vector32 Midpoint3D(this LineSegment segment)
    {
        return GeometryHelper.Midpoint(segment.start, segment.end);
    }

    public static bool IntersectsWith(this PointPair2 segment, PointPair2 other, bool strict)
    {
        return segment.FindIntersection(other, strict).HasValue;
    }

    /// <summary>
    /// Swaps the endpoints unconditionally, unlike NormalizeSegment.
    /// </summary>
    public static PointPair2 Reversed(this PointPair2 segment)
    {
        return new PointPair2(segment.End, segment.Start);
    }

    /// <summary>
    /// Finds where the infinite lines cross, then checks that the point lies on both segments. Each
    /// endpoint's distance to the point, divided by that segment's length, must lie in [0,1], or in
    /// (0,1) when strict. Since the point is on the line, this holds only between the endpoints: on
    /// (0,0)-(4,0), (1,0) gives 1/4 and 3/4 and passes, while (5,0) gives 5/4 and is rejected.
    /// </summary>
    public static Point2D? FindIntersection(this PointPair2 segment, PointPair2 other, bool strict)
    {
        Point2D? intersection = FindLineIntersection(segment, other);
        // Segments sharing an endpoint, tested by exact equality, never count as intersecting,
        // whatever strict is.
        if (!intersection.HasValue || segment.Start == other.Start || segment.Start == other.End ||
            segment.End == other.Start || segment.End == other.End)
        {
            return null;
        }
        if (!strict)
        {
            double fromStart = GeometryHelper.Distance(segment.Start, intersection.Value) / segment.Length();
            if (fromStart < 0.0 || fromStart > 1.0)
            {
                return null;
            }
            double fromOtherStart = GeometryHelper.Distance(other.Start, intersection.Value) / other.Length();
            if (fromOtherStart < 0.0 || fromOtherStart > 1.0)
            {
                return null;
            }
            double fromEnd = GeometryHelper.Distance(segment.End, intersection.Value) / segment.Length();
            if (fromEnd < 0.0 || fromEnd > 1.0)
            {
                return null;
            }
            double fromOtherEnd = GeometryHelper.Distance(other.End, intersection.Value) / other.Length();
            if (fromOtherEnd < 0.0 || fromOtherEnd > 1.0)
            {
                return null;
            }
        }
        else
        {
            // Strict mode also rejects a crossing that lies exactly on an endpoint of either
            // segment, such as a T-junction where one segment ends on the other.
            double fromStart = GeometryHelper.Distance(segment.Start, intersection.Value) / segment.Length();
            if (fromStart <= 0.0 || fromStart >= 1.0)
            {
                return null;
            }
            double fromOtherStart = GeometryHelper.Distance(other.Start, intersection.Value) / other.Length();
            if (fromOtherStart <= 0.0 || fromOtherStart >= 1.0)
            {
                return null;
            }
            double fromEnd = GeometryHelper.Distance(segment.End, intersection.Value) / segment.Length();
            if (fromEnd <= 0.0 || fromEnd >= 1.0)
            {
                return null;
            }
            double fromOtherEnd = GeometryHelper.Distance(other.End, intersection.Value) / other.Length();
            if (fromOtherEnd <= 0.0 || fromOtherEnd >= 1.0)
            {
                return null;
            }
        }
        return intersection;
    }

    /// <summary>
    /// The dot product with the unit bearing gives the distance along the segment. Clamping keeps
    /// it in [0, length]: for (0,0)-(10,0) and point (12,3), the unclamped result is (12,0) and the
    /// clamped one is (10,0).
    /// </summary>
    public static Point2D ProjectPoint(this PointPair2 segment, Point2D point, bool clamp)
    {
        UnitVector2 direction = segment.Bearing();
        double distance = VectorMath.Dot(GeometryHelper.VectorBetween(segment.Start, point), direction);
        if (clamp)
        {
            if (distance < 0.0)
            {
                distance = 0.0;
            }
            double length = segment.Length();
            if (distance > length)
            {
                distance = length;
            }
        }
        Vector2D offset = VectorMath.Scale(direction, distance);
        return segment.Start + offset;
    }

    /// <summary>
    /// Parallel or collinear lines return null. Otherwise t is measured along the unnormalized
    /// direction, so t = 0 is Start and t = 1 is End. Lines (0,0)-(2,0) and (1,-1)-(1,1) meet at t
    /// = 0.5, the point (1,0).
    /// </summary>
    public static Point2D? FindLineIntersection(this PointPair2 segment, PointPair2 other)
    {
        if (IsNearlyEqual(segment, other))
        {
            return null;
        }
        Point2D origin = segment.Start;
        Point2D otherOrigin = other.Start;
        Vector2D direction = GeometryHelper.VectorBetween(segment.Start, segment.End);
        Vector2D otherDirection = GeometryHelper.VectorBetween(other.Start, other.End);
        double t = VectorMath.Cross(otherOrigin - origin, otherDirection) / VectorMath.Cross(direction, otherDirection);
        return origin + VectorMath.Scale(direction, t);
    }

    /// <summary>
    /// Compares only the bearings, so two parallel segments far apart also count as nearly equal.
    /// </summary>
    public static bool IsNearlyEqual(this PointPair2 segment, PointPair2 other)
    {
        return VectorMath.AreParallel(segment.Bearing(), other.Bearing(), 1E-10);
    }

    /// <summary>
    /// The 3D counterpart of ProjectPoint: the distance along the bearing, clamped to [0, length]
    /// when requested.
    /// </summary>
    public static Vector32 ProjectPoint3D(this LineSegment segment, Vector32 point, bool clamp)
    {
        double distance = VectorExtensions2.Dot(point - segment.start, segment.ComputeBearing());
        if (clamp)
        {
            if (distance < 0.0)
            {
                distance = 0.0;
            }
            if (distance > segment.ComputeDistance())
            {
                distance = segment.ComputeDistance();
            }
        }
        Vector33 offset = VectorExtensions2.Scale(segment.ComputeBearing(), distance);
        return segment.start + offset;
    }

    /// <summary>
    /// Compares only the bearings, within a fixed tolerance, and not the positions.
    /// </summary>
    public static bool IsNearlyEqual3D(this LineSegment segment, LineSegment other)
    {
        return VectorExtensions2.AreCoincident(segment.ComputeBearing(), other.ComputeBearing(), 1E-10);
    }

    public static bool IsNearlyEqual3DWithTolerance(this LineSegment segment, LineSegment other, Angle tolerance)
    {
        return VectorExtensions2.IsWithinAngle(segment.ComputeBearing(), other.ComputeBearing(), tolerance);
    }

    /// <summary>
    /// Item1 lies on this line and Item2 on the other line, neither clamped. For parallel bearings
    /// the normal formula would divide by zero, so Start is paired with its projection onto the
    /// other line.
    /// </summary>
    public static Tuple<Vector32, Vector32> ClosestPointsOnLines3D(this LineSegment segment, LineSegment other)
    {
        if (IsNearlyEqual3D(segment, other))
        {
            return Tuple.Create(segment.start, ProjectPoint3D(other, segment.start, false));
        }
        Vector32 origin = segment.start;
        Direction3D direction = segment.ComputeBearing();
        Vector32 otherOrigin = other.start;
        Direction3D otherDirection = other.ComputeBearing();
        Vector33 offset = origin - otherOrigin;
        double aa = VectorExtensions2.Dot(direction, direction);
        double ab = VectorExtensions2.Dot(direction, otherDirection);
        double bb = VectorExtensions2.Dot(otherDirection, otherDirection);
        double ad = VectorExtensions2.Dot(direction, offset);
        double bd = VectorExtensions2.Dot(otherDirection, offset);
        // This solves the two-line system with offset = origin - otherOrigin. For lines through
        // (0,0,0) along X and through (0,1,1) along Y, the solution is s = 0 and t = -1, which
        // gives points (0,0,0) and (0,0,1).
        double s = (ab * bd - bb * ad) / (aa * bb - ab * ab);
        double t = (aa * bd - ab * ad) / (aa * bb - ab * ab);
        return Tuple.Create(origin + VectorExtensions2.Scale(direction, s), otherOrigin + VectorExtensions2.Scale(otherDirection, t));
    }

    /// <summary>
    /// Item1 always lies on this segment and Item2 on the other. Without clamp, the result is
    /// exactly ClosestPointsOnLines3D.
    /// </summary>
    public static Tuple<Vector32, Vector32> ClosestPointsClamped3D(this LineSegment segment, LineSegment other, bool clamp)
    {
        if (!IsNearlyEqual3D(segment, other) || !clamp)
        {
            Tuple<Vector32, Vector32> closest = ClosestPointsOnLines3D(segment, other);
            if (!clamp)
            {
                return closest;
            }
            // Both line points lie within their segments only when each is no farther than the
            // segment length from both of its endpoints; in that case the line answer is also the
            // segment answer.
            if (GeometryHelper.Distance(closest.Item1, segment.start) <= segment.ComputeDistance() &&
                GeometryHelper.Distance(closest.Item1, segment.end) <= segment.ComputeDistance() &&
                GeometryHelper.Distance(closest.Item2, other.start) <= other.ComputeDistance() &&
                GeometryHelper.Distance(closest.Item2, other.end) <= other.ComputeDistance())
            {
                return closest;
            }
        }
        // This fallback runs for parallel segments with clamp, or when a line point lies outside
        // its segment. It projects each of the four endpoints onto the other segment with clamping
        // and keeps the closest pair. Ties keep the earlier candidate because the comparison is
        // strict.
        Vector32 projected = ProjectPoint3D(other, segment.start, true);
        double distance = GeometryHelper.Distance(projected, segment.start);
        Tuple<Vector32, Vector32> best = Tuple.Create(segment.start, projected);
        double bestDistance = distance;
        projected = ProjectPoint3D(other, segment.end, true);
        distance = GeometryHelper.Distance(projected, segment.end);
        if (distance < bestDistance)
        {
            best = Tuple.Create(segment.end, projected);
            bestDistance = distance;
        }
        projected = ProjectPoint3D(segment, other.start, true);
        distance = GeometryHelper.Distance(projected, other.start);
        if (distance < bestDistance)
        {
            best = Tuple.Create(projected, other.start);
            bestDistance = distance;
        }
        projected = ProjectPoint3D(segment, other.end, true);
        distance = GeometryHelper.Distance(projected, other.end);
        if (distance < bestDistance)
        {
            best = Tuple.Create(projected, other.end);
        }
        return best;
    }

    /// <summary>
    /// The normal (dy, -dx) is the direction turned a quarter turn. For (0,0)-(1,0), the point
    /// (0,2) gives -2 and (0,-2) gives 2.
    /// </summary>
    public static double SignedDistanceTo(this PointPair2 segment, Point2D point)
    {
        UnitVector2 normal = UnitVector2.Normalized(segment.End.Y - segment.Start.Y, -(segment.End.X - segment.Start.X));
        Vector2D offset = new Vector2D(point.X - segment.Start.X, point.Y - segment.Start.Y);
        return VectorMath.Dot(normal, offset);
    }

    /// <summary>
    /// Returns the unclamped parameter of the point's projection: for (0,0)-(4,0) and point (1,5),
    /// it is 4/16 = 0.25. Values outside [0,1] fall beyond the endpoints.
    /// </summary>
    public static double ProjectionParameter(this PointPair2 segment, Point2D point)
    {
        // Exact endpoint matches return exactly 0 or 1, free of rounding.
        if (point.Equals(segment.Start)) return 0.0;

        if (point.Equals(segment.End)) return 1.0;

        double dx = segment.End.X - segment.Start.X;
        double dy = segment.End.Y - segment.Start.Y;
        double lengthSquared = dx * dx + dy * dy;

        // A zero-length segment has no direction, so NaN is returned.
        if (lengthSquared <= 0.0) return double.NaN;

        return ((point.X - segment.Start.X) * dx + (point.Y - segment.Start.Y) * dy) / lengthSquared;
    }

    /// <summary>
    /// The inverse of ProjectionParameter: t = 0 gives Start, t = 1 gives End, and other values
    /// interpolate or extrapolate along the line.
    /// </summary>
    public static Point2D PointAt(this PointPair2 segment, double t)
    {
        double x = segment.Start.X + t * (segment.End.X - segment.Start.X);
        double y = segment.Start.Y + t * (segment.End.Y - segment.Start.Y);
        return new Point2D(x, y);
    }

    /// <summary>
    /// segments is enumerated twice, once for the bounds and once to add each segment, so it must
    /// yield the same items on both passes.
    /// </summary>
    public static SegmentIndex2 BuildSegmentIndex(IEnumerable<PointPair2> segments)
    {
        Func<PointPair2, IEnumerable<Point2D>> selector = segment => segment.GetEndpoints();
        Rectangle2 bounds = GeometryExtensions.BoundsOf(segments.SelectMany(selector).ToList());
        // The cell size is one eighth of width plus height, with a floor of 1: bounds of 40 by 24
        // give 8, and 2 by 2 gives 0.5, raised to 1.
        double cellSize = (bounds.GetWidth() + bounds.GetHeight()) / 8.0;
        cellSize = Math.Max(1.0, cellSize);
        int capacity = 100;
        var results = new SegmentIndex2(cellSize, capacity);

        foreach (PointPair2 segment in segments)
        {
            results.AddSite(segment);
        }
        return results;
    }
}
