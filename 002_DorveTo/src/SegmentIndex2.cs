/*
 * Finds segments in a cell-based spatial index that cross, or lie near, a query segment or point.
 * Each query walks the index cells, pruning by cell bounds, and gathers candidate segments into a
 * set. It then adds the items from GetItems and runs an exact geometric test on every candidate.
 * FindIntersections is the shared core of FindCandidates, FindNearest, HasNearestSite and
 * NearestPoints, and IsWithinTolerance runs the same kind of walk over a small box.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SegmentIndex2
{
    private readonly SpatialIndex _index;

    public SegmentIndex2(double cellSize, int capacity)
    {
        _index = new SpatialIndex(cellSize, capacity, cellSize);
    }

    public void AddSites(IEnumerable<PointPair2> segments)
    {
        _index.Insert(segments);
    }

    public void AddSite(PointPair2 segment)
    {
        _index.Insert(segment);
    }

    public void RemoveSite(PointPair2 segment)
    {
        _index.Remove2(segment);
    }

    /// <summary>
    /// True exactly when FindIntersections finds at least one hit. The scan stops after the first.
    /// </summary>
    public bool HasNearestSite(PointPair2 segment, bool bounded)
    {
        return FindNearest(segment, bounded).HasValue;
    }

    public List<Tuple<PointPair2, Point2D>> FindCandidates(PointPair2 segment, bool bounded)
    {
        return FindIntersections(segment, false, bounded);
    }

    /// <summary>
    /// Returns Start, then the hits, then End, sorted by the GeometryHelper.PlanDistance value from Start. A hit whose
    /// value is not below length is dropped, and ties go after earlier entries. For length 10 with
    /// hits at 4, 2 and 12, the result is Start, 2, 4, End.
    /// </summary>
    public List<Point2D> NearestPoints(PointPair2 segment, bool bounded)
    {
        var source = from pair in FindIntersections(segment, false, bounded)
                     select pair.Item2;
        var points = new List<Point2D>();
        var distances = new List<double>();
        double length = segment.Length();
        points.Add(segment.Start);
        distances.Add(0.0);
        points.Add(segment.End);
        distances.Add(length);
        using (var enumerator = source.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                double num = GeometryHelper.PlanDistance(segment.Start, current);
                // Starting at 1 keeps Start first. End always stays last with distance length, so
                // any hit below length is placed before End.
                for (int i = 1; i < points.Count; i++)
                {
                    if (num < distances[i])
                    {
                        points.Insert(i, current);
                        distances.Insert(i, num);
                        break;
                    }
                }
            }
        }
        return points;
    }

    public bool IsWithinTolerance(Point2D point)
    {
        // The box reaches 0.1 on each side of the point, so point (5,5) gives (4.9,4.9) to
        // (5.1,5.1), and only cells that overlap it are walked.
        var area = new Rectangle2(point.X - 0.1, point.Y - 0.1, point.X + 0.1, point.Y + 0.1);
        var hashSet = new HashSet<PointPair2>();
        foreach (VersionTriple item in TileGrid.ToQuadCells(area, _index.GetCellSize()))
        {
            CollectOverlapping(area, item, hashSet);
        }
        foreach (PointPair2 item2 in _index.GetItems())
        {
            hashSet.Add(item2);
        }
        // With no candidates the minimum stays double.MaxValue and the result is false. Otherwise
        // the closest projection of the point onto a candidate must lie within
        // Precision.SmallTolerance.
        double num = double.MaxValue;
        foreach (PointPair2 current in hashSet)
        {
            Point2D projected = GeometryExtensions3.ProjectPoint(current, point, true);
            double num2 = GeometryHelper.PlanDistance(projected, point);
            if (num2 < num)
            {
                num = num2;
            }
        }
        var result = num <= Precision.SmallTolerance;
        return result;
    }

    public Point2D? FindNearest(PointPair2 segment, bool bounded)
    {
        List<Tuple<PointPair2, Point2D>> source = FindIntersections(segment, true, bounded);
        // The result is the hit from the first candidate the set enumerates, because
        // FindIntersections stops there. No distance comparison is made, and the result is null
        // when nothing intersects.
        return source.Any() ? new Point2D?(source.First().Item2) : null;
    }

    private List<Tuple<PointPair2, Point2D>> FindIntersections(PointPair2 segment, bool firstOnly, bool bounded)
    {
        var list = new List<Tuple<PointPair2, Point2D>>();
        var hashSet = new HashSet<PointPair2>();
        foreach (VersionTriple item in _index.GetNodesFor(segment))
        {
            CollectIntersecting(segment, item, hashSet);
        }
        // Items from GetItems are added whatever the cell walk found, so they always get the exact
        // test.
        foreach (PointPair2 item2 in _index.GetItems())
        {
            hashSet.Add(item2);
        }
        foreach (PointPair2 item3 in hashSet)
        {
            // bounded goes straight to FindIntersection and decides the exact test. Candidates
            // with no intersection are skipped.
            Point2D? intersection = GeometryExtensions3.FindIntersection(item3, segment, bounded);
            if (!intersection.HasValue)
            {
                continue;
            }
            list.Add(new Tuple<PointPair2, Point2D>(item3, intersection.Value));
            // With firstOnly set the scan ends at the first hit, so at most one entry is returned.
            if (firstOnly)
            {
                break;
            }
        }
        return list;
    }

    /// <summary>
    /// Pruning uses IntersectsRay2D only; the exact bounded or unbounded test happens later in
    /// FindIntersections. Leaves (cells holding state) give their items, and other cells recurse into their
    /// children.
    /// </summary>
    private void CollectIntersecting(PointPair2 segment, VersionTriple cell, HashSet<PointPair2> found)
    {
        // A cell whose patch is 0 and that the index has not registered is skipped at once.
        if (cell.GetPatch() == 0 && !_index.GetIndex().IsRegistered(cell))
        {
            return;
        }
        Rectangle2 bounds = _index.GetIndex().GetRelation(cell);
        if (!GeometryExtensions.IntersectsRay2D(bounds, segment))
        {
            return;
        }
        if (_index.GetIndex().ContainsInstance(cell))
        {
            foreach (PointPair2 item in _index.GetIndex().GetInstance(cell))
            {
                found.Add(item);
            }
            return;
        }
        foreach (VersionTriple child in TileGrid.Children2D(cell))
        {
            CollectIntersecting(segment, child, found);
        }
    }

    /// <summary>
    /// This is the same walk as CollectIntersecting, but cells are pruned by overlap with the area
    /// rectangle instead of the ray test. The set merges segments reached through more than one
    /// cell.
    /// </summary>
    private void CollectOverlapping(Rectangle2 area, VersionTriple cell, HashSet<PointPair2> found)
    {
        if (cell.GetPatch() == 0 && !_index.GetIndex().IsRegistered(cell))
        {
            return;
        }
        Rectangle2 bounds = _index.GetIndex().GetRelation(cell);
        if (!GeometryExtensions.Overlaps(bounds, area))
        {
            return;
        }
        if (_index.GetIndex().ContainsInstance(cell))
        {
            foreach (PointPair2 item in _index.GetIndex().GetInstance(cell))
            {
                found.Add(item);
            }
            return;
        }
        foreach (VersionTriple child in TileGrid.Children2D(cell))
        {
            CollectOverlapping(area, child, found);
        }
    }
}
