/*
 * Simplifies a path to the indices of its kept vertices by greedily growing runs of points that
 * stay close to a straight segment. Four public overloads wrap different point containers in
 * adapters and share one generic routine. When IsEmpty() returns true, the path is treated as a
 * loop: the first point is repeated at the end, and the last and first runs may be merged across
 * the join. IsWithinTolerance decides whether a point fits a segment.
 */
using System.Collections.Generic;
using System.Linq;

internal static class PathSimplifier
{
    public static List<int> SimplifyPath(ReadOnlyPointList points, double tolerance)
    {
        return SimplifyPath<Point2D>(new PointAdapterA(points), tolerance);
    }

    public static List<int> SimplifyPath(ItemSequence points, double tolerance)
    {
        return SimplifyPath<Vector32>(new CoordinateAdapter(points), tolerance);
    }

    public static List<int> SimplifyPath(ReadOnlyFrameList points, double tolerance)
    {
        return SimplifyPath<Point2D>(new SurveyPointComparer(points), tolerance);
    }

    public static List<int> SimplifyPath(ItemList points, double tolerance)
    {
        return SimplifyPath<Vector32>(new GeometryPointAdapter(points), tolerance);
    }

    private static List<int> SimplifyPath<TPoint>(ISpatialIndex<TPoint> index, double tolerance)
    {
        var runs = new List<List<TPoint>>();
        // The point count is taken before any closing point is appended, so later positions are
        // wrapped against the original count.
        var points = index.GetItems().ToList();
        int count = points.Count;
        if (index.IsEmpty())
        {
            points.Add(points[0]);
        }

        foreach (var point in points)
        {
            if (runs.Count == 0)
            {
                runs.Add(new List<TPoint> { point });
                continue;
            }

            var run = runs.Last();
            // Every run needs two points before it can be tested, so a run's second point is taken
            // without a check.
            if (run.Count == 1)
            {
                run.Add(point);
                continue;
            }

            var segment = index.GetSegment(run[0], point);
            // The test covers the run's interior points and its current last point, but not the
            // new point, which becomes the segment's end.
            if (run.Skip(1).All(p => IsWithinTolerance(index, segment, p, tolerance)))
            {
                run.Add(point);
            }
            else
            {
                // A new run starts at the previous run's last point, so consecutive runs share an
                // endpoint. For example, if p0, p1 and p2 fit a line and p3 breaks it, the runs
                // become [p0,p1,p2] and [p2,p3].
                runs.Add(new List<TPoint> { run.Last(), point });
            }
        }

        int offset = 0;
        if (index.IsEmpty() && runs.Count > 3)
        {
            var first = runs[0];
            var last = runs.Last();
            // The candidate segment joins the start of the last run to the end of the first run.
            // All points between them across the wrap must fit it.
            var segment = index.GetSegment(last[0], first.Last());
            var joined = first.Take(first.Count - 1).Concat(last.Skip(1)).ToList();
            if (joined.All(p => IsWithinTolerance(index, segment, p, tolerance)))
            {
                // The output then starts at the first run's end, and that run's points are
                // appended to the last run.
                offset = first.Count - 1;
                runs.Remove(first);
                runs[runs.Count - 1] = last.Concat(first.Skip(1)).ToList();
            }
        }

        var result = new List<int> { index.IsEmpty() ? offset : 0 };
        int position = offset;
        // Each run adds its length minus one to the position, because runs share endpoints. In the
        // open example, runs of 3 and 3 points give the indices 0, 2 and 4.
        foreach (var step in runs.Select(run => run.Count - 1))
        {
            position += step;
            result.Add(IndexWrap.Wrap(position, count));
        }
        return result;
    }

    private static bool IsWithinTolerance<TPoint>(ISpatialIndex<TPoint> index, PointPair2 segment, TPoint point, double tolerance)
    {
        var nearest = index.GetNearest(point);
        double position = GeometryExtensions3.ProjectionParameter(segment, nearest);
        // A projection outside the segment's span is rejected, even when the point lies close to
        // the line extended beyond its ends.
        if (position < 0d || position > 1d)
        {
            return false;
        }
        return GeometryHelper.PlanDistance(GeometryExtensions3.PointAt(segment, position), nearest) < tolerance;
    }
}
