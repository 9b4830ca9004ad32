/*
 * Builds a closed route from 3D points and segments by working in their 2D projection. Points
 * sharing a 2D position collapse to the lowest one, and a starting polygon is formed over all
 * positions. The remaining points are then inserted one at a time into its edges, with progress
 * reported after every step. The final 2D order is mapped back to the stored 3D points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal static class RouteBuilder2
{
    public static async Task<ItemSequence> BuildRouteAsync(
        IEnumerable<Vector32> points,
        IEnumerable<LineSegment> pairs,
        Angle options,
        Func<double, Task> reportProgress)
    {
        // Keyed by 2D position, this holds the point with the smallest Z seen there; a later point
        // at the same position replaces it only when strictly lower.
        var lowestPoints = new Dictionary<Point2D, Vector32>();

        Action<Vector32> addPoint = candidate =>
        {
            var key = GeometryHelper.ToPoint2D(candidate);

            if(lowestPoints.ContainsKey(key))
            {
                if((candidate.Z < lowestPoints[key].Z))
                {
                    lowestPoints[key] = candidate;
                }
            }
            else
            {
                lowestPoints.Add(key, candidate);
            }
        };

        foreach(var point in points)
        {
            addPoint(point);
        }

        var segments = new List<PointPair2>();

        foreach (var segment in pairs)
        {
            // Segments that collapse to one 2D position are skipped, endpoints included, so every
            // constraint passed on has two distinct ends.
            if (GeometryHelper.ToPoint2D(segment.start) != GeometryHelper.ToPoint2D(segment.end))
            {
                addPoint(segment.start);
                addPoint(segment.end);
                segments.Add(GeometryExtensions3.ProjectTo2D(segment));
            }
        }

        var tour = await ImproveTourAsync(lowestPoints.Keys, segments, options, reportProgress);

        // A null tour, as when no starting polygon can be formed, is passed on as null.
        if (tour == null)
        {
            return null;
        }
        else
        {
            IList<Vector32> route = new List<Vector32>();
            
            foreach(var position in tour)
            {
                // Every tour position is a key here, because nodes and segment endpoints were all
                // added through addPoint.
                route.Add(lowestPoints[position]);
            }

            return GeometryExtensions5.BuildRing(route);
        }
    }

    public static async Task<ReadOnlyPointList> ImproveTourAsync(IEnumerable<Point2D> nodes, IEnumerable<PointPair2> edges, Angle options, Func<double, Task> reportProgress)
    {
        var remaining = new HashSet<Point2D>();

        foreach (var node in nodes)
        {
            remaining.Add(node);
        }

        HashSet<PointPair2> constraints;
        // Normalizing lets a segment match whichever way it runs, so set lookups for constraints
        // and closed edges find a tour edge in either direction.
        constraints = new HashSet<PointPair2>(edges.Select(GeometryExtensions3.NormalizeSegment));

        foreach(var constraint in constraints)
        {
            remaining.Add(constraint.Start);
            remaining.Add(constraint.End);
        }

        var hull = GeometryExtensions5.CreatePolygon(remaining.ToList());

        // The starting polygon's points form the initial tour; anything not on it is left to
        // insert.
        var tour = hull != null ? hull.ToList() : null;

        if (tour == null)
        {
            return null;
        }

        foreach(var tourPoint in tour)
        {
            remaining.Remove(tourPoint);
        }

        if (remaining.Count == 0)
        {
            return hull;
        }

        // Only points off the starting polygon go into the grid, which answers nearest-point
        // queries per edge and shrinks as points are inserted.
        var grid = new PointGrid(remaining);
        var closedEdges = new HashSet<PointPair2>();

        // Starting-polygon edges that are already constraints are closed, so no point is ever
        // inserted into them.
        foreach (var hullEdge in GeometryExtensions5.GetEdges(hull).Select(GeometryExtensions3.NormalizeSegment).ToList())
        {
            if (constraints.Contains(hullEdge))
            {
                closedEdges.Add(hullEdge);
            }
        }

        double progress = 0;

        // Each pass that does not break either inserts one point or closes one edge.
        while (closedEdges.Count < tour.Count)
        {
            var bestPoint = Point2D.Invalid();
            var bestIndex = -1;
            var bestRatio = double.MaxValue;

            for (var index = 0; index < tour.Count; index++)
            {
                var current = tour[index];
                var next = tour[(index + 1) % tour.Count];
                var edge = GeometryExtensions3.NormalizeSegment(new PointPair2(current, next));

                if (!closedEdges.Contains(edge))
                {
                    var nearest = grid.FindNearest(edge);

                    if (nearest.Item1.HasValue)
                    {
                        // Dividing by edge length favours points that are near relative to the
                        // edge's size: a point 1 away from a 10-long edge (0.1) beats one 0.5 away
                        // from a 2-long edge (0.25).
                        var ratio = nearest.Item2 / edge.Length();

                        if (ratio < bestRatio)
                        {
                            bestPoint = nearest.Item1.Value;
                            bestIndex = index;
                            bestRatio = ratio;
                        }
                    }
                }
            }

            if (bestIndex == -1)
            {
                break;
            }

            var from = tour[bestIndex];
            var inserted = bestPoint;
            var to = tour[(bestIndex + 1) % tour.Count];

            var towardsFrom = GeometryHelper.VectorBetween(inserted, from);
            var towardsTo = GeometryHelper.VectorBetween(inserted, to);

            // A point whose two new edges meet at less than the options angle would form a narrow
            // spike, so it is rejected.
            var tooSharp = VectorMath.AngleBetween(towardsFrom, towardsTo) < options;
            var crosses = false;

            var firstEdge = GeometryExtensions3.NormalizeSegment(new PointPair2(from, inserted));
            var secondEdge = GeometryExtensions3.NormalizeSegment(new PointPair2(inserted, to));

            if(!tooSharp)
            {
                foreach (var constraint in constraints)
                {
                    if (GeometryExtensions3.IntersectsWith(firstEdge, constraint, false) ||
                        GeometryExtensions3.IntersectsWith(secondEdge, constraint, false))
                    {
                        crosses = true;
                        break;
                    }
                }

                if (!crosses)
                {
                    foreach (var tourEdge in GeometryExtensions5.GetEdges(GeometryExtensions5.WrapPolygon(tour)))
                    {
                        if (GeometryExtensions3.IntersectsWith(firstEdge, tourEdge, false) ||
                            GeometryExtensions3.IntersectsWith(secondEdge, tourEdge, false))
                        {
                            crosses = true;
                            break;
                        }
                    }
                }
            }

            // A rejected insertion closes the from-to edge for good, so the same edge is not
            // offered again.
            if (tooSharp || crosses)
            {
                closedEdges.Add(GeometryExtensions3.NormalizeSegment(new PointPair2(from, to)));
            }
            else
            {
                tour.Insert(bestIndex + 1, bestPoint);

                // The point must still be in the grid; removing it keeps it from being chosen
                // again.
                if (!grid.RemovePoint(bestPoint))
                {
                    throw new InvalidOperationException(string.Format(StringResolver.ResolveString(-1973030746), bestPoint));
                }
                if(constraints.Contains(firstEdge))
                {
                    closedEdges.Add(firstEdge);
                }
                if (constraints.Contains(secondEdge))
                {
                    closedEdges.Add(secondEdge);
                }
            }
            // The closed share is stretched by log10(9x+1), which maps 0 to 0 and 1 to 1 while
            // rising fast early; for example, 0.5 gives about 0.74. Max keeps the reported
            // progress from falling when an insertion lengthens the tour.
            var closedShare = (double)closedEdges.Count / (double)tour.Count;
            var scaledShare = Math.Log10(9 * closedShare + 1);
            progress = Math.Max(progress, scaledShare);

            await reportProgress(progress);
        }

        var result = GeometryExtensions5.BuildPolygon(tour);

        return result;
    }
}
