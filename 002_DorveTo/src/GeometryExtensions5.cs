/*
 * Builds and inspects closed outlines of two kinds: rings of three-component points (ItemSequence)
 * and plan polygons of 2D points (ReadOnlyPointList). The Build methods clean raw input into a
 * valid outline or return null, while the Wrap methods accept input as given. Outlines are stored
 * open, with the last-to-first edge implied. Area, containment, edges and turn checks read them
 * that way, and the ToClosed methods append the first vertex for helpers that need an explicit
 * loop. Clipping, splitting, hull simplification and route building are forwarded to PathMerger,
 * HullSampler and RouteBuilder2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal static class GeometryExtensions5
{
    /// <summary>
    /// Wraps the points as given, with none of the checks BuildRing makes.
    /// </summary>
    public static ItemSequence WrapRing(IEnumerable<Vector32> points)
    {
        return new ItemSequence(points);
    }

    /// <summary>
    /// Returns null instead of throwing when the input cannot form a ring. That covers null input,
    /// fewer than three distinct plan positions, or a plan position that comes back later in the
    /// sequence. A closing point that repeats the first is dropped.
    /// </summary>
    public static ItemSequence BuildRing(IEnumerable<Vector32> points)
    {
        if (points == null)
            return null;

        var cleanPoints = points.ToList();
        // Uniqueness is judged on the plan position, so two inputs that differ only in height
        // count as one.
        var set = new HashSet<Point2D>(cleanPoints.Count);
        foreach (var d in cleanPoints)
        {
            set.Add(GeometryHelper.ToPoint2D(d));
        }

        // validate that we have at least 3 unique points
        if (set.Count < 3)
        {
            return null;
        }

        // validate that we don't have duplicate points in series
        {
            var actualPointsList = new List<Vector32>();
            // Of a run of consecutive points at the same plan position, only the last is kept, so
            // its height wins. For A,B,B,C,A this loop gives A,B,C. Adding the last point makes
            // A,B,C,A, and the closing A is then removed.
            for (var i = 0; i < cleanPoints.Count - 1; i++)
            {
                var i1 = cleanPoints[i];
                var i2 = cleanPoints[i + 1];
                if (GeometryHelper.ToPoint2D(i1) != GeometryHelper.ToPoint2D(i2))
                {
                    actualPointsList.Add(i1);
                }
            }
            // Comparing the distinct count with the cleaned count catches a repeat that is not
            // adjacent: A,B,A,C has three distinct positions but four cleaned points, so it is
            // rejected.
            if (cleanPoints.Count > 0)
            {
                {
                    // add last point
                    actualPointsList.Add(cleanPoints.Last());

                    // check duplicates with start and end
                    if (GeometryHelper.ToPoint2D(actualPointsList.Last()) == GeometryHelper.ToPoint2D(actualPointsList.First()))
                    {
                        // Removing the closing duplicate keeps the ring open, so a closed input
                        // and its open form give the same result.
                        actualPointsList.RemoveAt(actualPointsList.Count - 1);
                    }
                }
            }

            // do not allow any repeats in the middle of sequence
            if (actualPointsList.Count < 3 || set.Count != actualPointsList.Count)
                return null;

            //shoult at least have 3 points and they must be unique
            return new ItemSequence(actualPointsList);
        }
    }

    /// <summary>
    /// Wraps the points as given, with none of the checks BuildPolygon makes.
    /// </summary>
    public static ReadOnlyPointList WrapPolygon(IEnumerable<Point2D> points)
    {
        return new ReadOnlyPointList((points));
    }

    /// <summary>
    /// Same cleaning as BuildRing but with exact Point2D equality, and uniqueness is checked after
    /// cleaning. Empty input ends with zero points and returns null.
    /// </summary>
    public static ReadOnlyPointList BuildPolygon(IEnumerable<Point2D> points)
    {
        if (points == null)
            return null;

        var cleanPoints = points.ToList();

        // validate that we don't have duplicate points in series
        {
            var actualPointsList = new List<Point2D>();
            for (var i = 0; i < cleanPoints.Count - 1; i++)
            {
                var i1 = cleanPoints[i];
                var i2 = cleanPoints[i + 1];
                if (i1 != i2)
                {
                    actualPointsList.Add(i1);
                }
            }
            if (cleanPoints.Count > 0)
            {
                {
                    // add last point
                    actualPointsList.Add(cleanPoints.Last());

                    // check duplicates with start and end
                    if (actualPointsList.Last() == actualPointsList.First())
                    {
                        actualPointsList.RemoveAt(actualPointsList.Count - 1);
                    }
                }
            }

            // do not allow any repeats in the middle of sequence
            if (actualPointsList.Count < 3)
                return null;

            {
                // validate that all points are unique
                var set = new HashSet<Point2D>(actualPointsList);
                // (0,0),(1,0),(0,0),(0,1) survives cleaning as four points but has three distinct
                // ones, so it is rejected here.
                if (set.Count != actualPointsList.Count)
                    return null;
            }

            return new ReadOnlyPointList(actualPointsList);
        }
    }

    /// <summary>
    /// Copies the vertices into a new list, so changing the result leaves the polygon untouched.
    /// </summary>
    public static IReadOnlyList<Point2D> ToPointList(this ReadOnlyPointList a)
    {
        var result = new List<Point2D>();
        foreach (var d in a)
        {
            result.Add(d);
        }
        return result;
    }

    /// <summary>
    /// Trapezoid form of the shoelace formula over the loop closed by appending the first vertex.
    /// The absolute value makes the result independent of vertex order. For the unit square
    /// (0,0),(1,0),(1,1),(0,1) the terms sum to -2, giving area 1. An empty polygon throws at
    /// points[0].
    /// </summary>
    public static double ComputeArea(this ReadOnlyPointList a)
    {
        var points = a.ToList();
        points.Add(points[0]);
        return Math.Abs(points.Take(points.Count - 1).Select((p, i) => (points[i + 1].X - p.X) * (points[i + 1].Y + p.Y)).Sum() / 2);
    }

    public static bool ContainsPoint(this ReadOnlyPointList a, Point2D point)
    {
        // use even-odd rule to detect whether point is inside polygon
        var result = false;
        // j trails i by one, starting at the last vertex, so every edge, including last-to-first,
        // is visited once.
        var j = a.Count - 1;
        for (var i = 0; i < a.Count; i++)
        {
            // An edge counts only when it straddles the horizontal line through the point, which
            // also keeps the divisor below from being zero. The toggle happens when that crossing
            // lies to the right of the point. For the unit square and (0.5,0.5) only the edge at
            // x=1 toggles, giving true.
            if (((a[i].Y > point.Y) != (a[j].Y > point.Y)) &&
                (point.X < (a[j].X - a[i].X) * (point.Y - a[i].Y) / (a[j].Y - a[i].Y) + a[i].X))
            {
                result = !result;
            }
            j = i;
        }
        return result;
    }

    public static bool ContainsPointWithTolerance(this ReadOnlyPointList a, Point2D point)
    {
        // a point close to one of the vertices also counts as inside
        var epsilon = 0.0001;
        // Only closeness to vertices widens the test; a point just outside an edge, away from
        // every vertex, still gives false.
        return a.ContainsPoint(point) || a.Any(p => GeometryHelper.IsNear(p, point, epsilon));
    }

    /// <summary>
    /// Yields one edge per vertex, the last joining back to the first, so a triangle gives three
    /// edges. An empty ring throws at Last().
    /// </summary>
    public static IReadOnlyList<LineSegment> GetEdges(this ItemSequence a)
    {
        var lines = new List<LineSegment>();
        var list = a.ToList();
        for (var i = 0; i < list.Count - 1; i++)
        {
            lines.Add(new LineSegment(list[i], list[i + 1]));
        }
        lines.Add(new LineSegment(list.Last(), list.First()));
        return lines;
    }

    public static IReadOnlyList<PointPair2> GetEdges(this ReadOnlyPointList a)
    {
        var lines = new List<PointPair2>();
        var list = a.ToPointList();
        for (var i = 0; i < list.Count - 1; i++)
        {
            lines.Add(new PointPair2(list[i], list[i + 1]));
        }
        lines.Add(new PointPair2(list.Last(), list.First()));
        return lines;
    }

    /// <summary>
    /// The returned list holds one point more than the ring, and the ring must not be empty.
    /// </summary>
    public static ItemList ToClosedRing(this ItemSequence a)
    {
        var ps = a.ToList();
        // make sure it's a close loop
        ps.Add(ps.First());

        var m = new ItemList(ps);
        return m;
    }

    /// <summary>
    /// Heights are dropped without revalidation, so a ring made by WrapRing may yield coinciding
    /// plan points.
    /// </summary>
    public static ReadOnlyPointList ToPolygon(this ItemSequence a)
    {
        var polygon = new ReadOnlyPointList( a.Select(d=>GeometryHelper.ToPoint2D(d)).ToList());
        return polygon;
    }

    public static ReadOnlyFrameList ToClosedPolygon(this ReadOnlyPointList a)
    {
        var p = new List<Point2D>(a.ToPointList());
        // make sure it's a close loop
        p.Add(p.First());
        return new ReadOnlyFrameList(p);
    }

    public static Rectangle2 ToShape(this ReadOnlyPointList a)
    {
        return GeometryExtensions.BoundsOf(a.ToPointList());
    }

    /// <summary>
    /// The outline is closed first so the last-to-first side is part of the measured path.
    /// </summary>
    public static double GetPerimeter(this ReadOnlyPointList a)
    {
        return GeometryExtensions4.GetLength(a.ToClosedPolygon());
    }

    public static double GetPerimeter(this ItemSequence a)
    {
        return GeometryExtensions4.GetLength(a.ToClosedRing());
    }

    public static bool IsConvex(this ReadOnlyPointList a)
    {
        // Only the lowest vertex is examined, with ties on Y going to the smaller X. The result is
        // the sign of the turn at that corner, with neighbours found by wrapping the index. At
        // least one vertex is required.
        var points = a.ToPointList();
        var minX = double.MaxValue;
        var minY = double.MaxValue;
        var lowest = -1;
        for (var i = 0; i < points.Count; i++)
        {
            var p = points[i];
            if (p.Y < minY || p.Y == minY && p.X < minX)
            {
                minX = p.X;
                minY = p.Y;
                lowest = i;
            }
        }

        var previous = lowest - 1;
        if (previous < 0)
        {
            previous = points.Count - 1;
        }
        var next = lowest + 1;
        if (next >= points.Count)
        {
            next = 0;
        }

        var corner = points[lowest];
        var toPrevious = GeometryHelper.VectorBetween(corner, points[previous]);
        var toNext = GeometryHelper.VectorBetween(corner, points[next]);
        return VectorMath.CrossProduct(toPrevious, toNext) > 0;
    }

    /// <summary>
    /// The reversed copy goes back through BuildPolygon, so it may come back null. When no reversal
    /// happens, the same instance is returned.
    /// </summary>
    public static ReadOnlyPointList ReverseIfNotConvex(this ReadOnlyPointList a)
    {
        if (a.IsConvex())
        {
            return a;
        }
        return BuildPolygon(a.Reverse());
    }

    public static ReadOnlyPointList ReverseIfConvex(this ReadOnlyPointList a)
    {
        if (a.IsConvex())
        {
            return BuildPolygon(a.Reverse());
        }
        return a;
    }

    public static bool HasConsistentTurns(this ReadOnlyPointList a)
    {
        var points = a.ToList();
        // Starting from the last two vertices makes the first turn examined the one at the last
        // vertex, so all n turns are covered. At least two vertices are required.
        var p1 = points[points.Count - 2];
        var p2 = points[points.Count - 1];
        bool? clockWise = null; ;
        foreach (var p3 in a)
        {
            // z is the cross product of the incoming and outgoing edges. The first turn fixes the
            // expected sign, and any later turn of the other sign returns false. A zero z, from
            // collinear points, is grouped with the negative turns.
            double z = ((p2.X - p1.X) * (p3.Y - p2.Y)) - ((p2.Y - p1.Y) * (p3.X - p2.X));
            if (clockWise == null)
            {
                clockWise = z > 0;
            }
            else
            {
                if (clockWise != z > 0)
                {
                    return false;
                }
            }
            p1 = p2;
            p2 = p3;
        }
        return true;
    }

    public static Point2D GetCentroid(this ReadOnlyPointList a)
    {
        return CentroidCalculator.ComputeLabelPoint(a);
    }

    public static bool IsSimple(this ReadOnlyPointList a)
    {
        // The result is the negation of HasIntersections.
        return !GeometryExtensions4.HasIntersections(a.ToClosedPolygon());
    }

    /// <summary>
    /// Tested on the plan projection, so a ring that crosses itself only in plan still counts as
    /// not simple.
    /// </summary>
    public static bool IsSimple(this ItemSequence a)
    {
        return !GeometryExtensions4.HasIntersections(a.ToPolygon().ToClosedPolygon());
    }

    /// <summary>
    /// This and the following wrappers forward unchanged to PathMerger.
    /// </summary>
    public static List<ReadOnlyPointList> Subtract(this ReadOnlyPointList a, ReadOnlyPointList b)
    {
        return PathMerger.ClipPath(a, b);
    }

    public static List<ReadOnlyPointList> Split(ReadOnlyPointList a, IReadOnlyList<ReadOnlyFrameList> b)
    {
        return PathMerger.BuildChains(a, b);
    }

    public static List<ReadOnlyPointList> SplitWithPolygons(ReadOnlyPointList a, IReadOnlyList<ReadOnlyFrameList> b, IReadOnlyList<ReadOnlyPointList> exclusion)
    {
        return PathMerger.BuildChainsExcluding(a, b, exclusion);
    }

    public static List<ReadOnlyFrameList> GetIntersections(this ReadOnlyPointList a, ReadOnlyPointList b)
    {
        return PathMerger.FindCrossings(a, b);
    }

    public static List<ReadOnlyFrameList> Cut(this ReadOnlyPointList a, ReadOnlyFrameList b, bool c)
    {
        return PathMerger.FindCrossingsFor(a, b, c);
    }

    /// <summary>
    /// Unlike BuildPolygon, no validation happens here; the result is whatever HullSampler returns.
    /// </summary>
    public static ReadOnlyPointList CreatePolygon(IReadOnlyCollection<Point2D> points)
    {
        return HullSampler.SimplifyNearHull(points);
    }

    public static ItemSequence CreateRing(IReadOnlyCollection<Vector32> points)
    {
        return HullSampler.MergeByKey(points);
    }

    public static Task<ReadOnlyPointList> BuildPolygonAsync(IEnumerable<Point2D> points, IEnumerable<PointPair2> edges, Angle angle, Func<double, Task> progress)
    {
        // The callee's task is returned without await, so an exception thrown synchronously by
        // RouteBuilder2 surfaces from this call rather than through the task.
        return RouteBuilder2.ImproveTourAsync(points, edges, angle, progress);
    }

    public static Task<ItemSequence> BuildRingAsync(IEnumerable<Vector32> points, IEnumerable<LineSegment> edges, Angle angle, Func<double, Task> progress)
    {
        return RouteBuilder2.BuildRouteAsync(points, edges, angle, progress);
    }
}
