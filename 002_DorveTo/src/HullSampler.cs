/*
 * Produces boundary rings from point sets. MergeByKey flattens 3D points onto their 2D positions,
 * keeping the lowest Z for each position, and builds a ring from the points CreatePolygon picks.
 * SimplifyNearHull computes a convex hull with FindConvexHull. That hull drops collinear points,
 * so SimplifyNearHull then puts back every input point lying strictly inside a hull edge, in order
 * along that edge. FindConvexHull sorts the points and builds two chains from opposite ends of one
 * deque.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class HullSampler
{
    public static ItemSequence MergeByKey(IEnumerable<Vector32> positionHeights)
    {
        // Maps each 2D position to the 3D point with the smallest Z seen there. On equal Z the
        // first point seen is kept, because the test below is a strict less-than.
        IDictionary<Point2D, Vector32> PositionHeights = new Dictionary<Point2D, Vector32>();

        foreach (var positionHeight in positionHeights)
        {
            var currentPosition = GeometryHelper.ToPoint2D(positionHeight);
            if (!PositionHeights.ContainsKey(currentPosition))
            {
                PositionHeights.Add(currentPosition, positionHeight);
            }
            else
            {
                // if we already have mapped a height for this position, check if the new one is lower
                if (positionHeight.Z < PositionHeights[currentPosition].Z)
                {
                    PositionHeights[currentPosition] = positionHeight;
                }
            }
        }

        // The polygon is built from 2D keys only, so every point it returns must be a dictionary
        // key for the lookup below to find its 3D point.
        var candidates = GeometryExtensions5.CreatePolygon(PositionHeights.Keys.ToList());
        if (candidates is null)
        {
            return null;
        }

        IList<Vector32> ring = new List<Vector32>();
        foreach (var candidate in candidates)
        {
            ring.Add(PositionHeights[candidate]);
        }
        return GeometryExtensions5.BuildRing(ring);
    }

    public static ReadOnlyPointList SimplifyNearHull(
        IReadOnlyCollection<Point2D> positions)
    {
        // Fewer than three positions cannot form a polygon, so the caller gets null.
        if (positions.Count < 3)
        {
            return null;
        }

        IReadOnlyList<PointPair2> hull =
            GeometryExtensions5.GetEdges(FindConvexHull(positions));
        var hulls = hull.Select(edge => GeometryExtensions4.ToSegmentGeometry(edge)).ToList();
        // Indexed like hull: entry i holds the points found on edge i, sorted by distance from
        // that edge's start.
        var additionalPositionsBelow = new List<List<ScoredPoint>>();
        const double unitsThreshold = 0.001;
        // Find positions that lie on the hull edges
        for (var i = 0; i < hull.Count; i++)
        {
            var line = hulls[i];
            var edge = hull[i];
            var positionsForLine = new List<ScoredPoint>();
            additionalPositionsBelow.Add(positionsForLine);
            foreach (var position in positions)
            {
                // A point counts as on an edge only if the segment contains it and it lies within
                // unitsThreshold of its projection onto the edge.
                if (GeometryExtensions.ContainsPoint(line, position)
                    && GeometryHelper.Distance(position, GeometryExtensions3.ProjectPoint(edge, position, true)) < unitsThreshold)
                {
                    var distanceToOrigin = GeometryHelper.Distance(position, edge.Start);
                    var positionOnLine =
                        new ScoredPoint
                        {
                            Position = position,
                            DistanceToOrigin = distanceToOrigin
                        };
                    // A distance of exactly 0 or the full edge length means the point is a corner,
                    // and corners are already added as edge starts.
                    if (distanceToOrigin > 0 && distanceToOrigin < edge.Length())
                    {
                        var inserted = false;
                        // Insertion sort by distance from the edge start. Equal distances keep
                        // input order, since the comparison is strict. Example: on edge
                        // (0,0)-(4,0), input (3,0) then (1,0) gives [(1,0),(3,0)].
                        for (var j = 0; j < positionsForLine.Count; j++)
                        {
                            if (distanceToOrigin < positionsForLine[j].DistanceToOrigin)
                            {
                                positionsForLine.Insert(j, positionOnLine);
                                inserted = true;
                                break;
                            }
                        }
                        if (!inserted)
                        {
                            positionsForLine.Add(positionOnLine);
                        }
                    }
                }
            }
        }

        // The hull corners plus the positions found on each edge
        // form the new hull
        var newHullPositions = new List<Point2D>();
        // Each edge start is followed by its interior points, so the output walks the boundary in
        // order. With the example above it reads (0,0),(1,0),(3,0), then the next edge's start
        // (4,0).
        for (var i = 0; i < hull.Count; i++)
        {
            newHullPositions.Add(hull[i].Start);
            foreach (var position in additionalPositionsBelow[i])
            {
                newHullPositions.Add(position.Position);
            }
        }

        return GeometryExtensions5.BuildPolygon(newHullPositions);
    }

    private static ReadOnlyPointList FindConvexHull(IEnumerable<Point2D> points)
    {
        var sorted = points.ToList();
        sorted.Sort((first, second) =>
        {
            if (first.X != second.X)
            {
                return first.X > second.X ? 1 : -1;
            }
            return first.Y.CompareTo(second.Y);
        });

        // Capacity is Count+1 because the last point processed ends up at both ends of the deque
        // until the final RemoveLast.
        var hull = new Deque<Point2D>(sorted.Count + 1);
        var lowerCount = 0;
        var upperCount = 0;
        // Points are visited from largest X to smallest. The back of the deque keeps only turns
        // with a negative cross product and the front only turns with a positive one. A zero cross
        // product pops the point, so collinear and duplicate points are dropped.
        for (var i = sorted.Count - 1; i >= 0; i--)
        {
            var point = sorted[i];

            while (lowerCount >= 2)
            {
                var last = hull.PeekLast();
                if (VectorMath.Cross(last - hull[hull.Count - 2], point - last) < 0)
                {
                    break;
                }
                hull.RemoveLast();
                lowerCount--;
            }
            hull.AddLast(point);
            lowerCount++;

            while (upperCount >= 2)
            {
                var first = hull.PeekFirst();
                if (VectorMath.Cross(first - hull[1], point - first) > 0)
                {
                    break;
                }
                hull.RemoveFirst();
                upperCount--;
            }
            // The first point goes in only through AddLast but is still counted in upperCount.
            // This lets it act as the shared start of both chains without being stored twice.
            if (upperCount != 0)
            {
                hull.AddFirst(point);
            }
            upperCount++;
        }

        // Removes the second copy of the last point processed, which was added to both the back
        // and the front.
        hull.RemoveLast();
        return GeometryExtensions5.BuildPolygon(hull.ToList());
    }

    private struct ScoredPoint
    {
        public Point2D Position;
        public double DistanceToOrigin;
    }
}
