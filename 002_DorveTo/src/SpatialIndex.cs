/*
 * Keeps line segments in a grid of cells that split as they fill, so a segment can be found
 * through the cells it crosses. Each segment is first normalized. Segments longer than the split
 * threshold skip the grid and go into one flat set. Shorter ones are added to every grid node that
 * covers their bounds, and then pushed down to the leaf buckets whose rectangles they touch. A
 * bucket that holds more than the capacity is replaced by child nodes, and its segments are shared
 * out among them.
 */
using System.Collections.Generic;

internal sealed class SpatialIndex
{
    /// <summary>
    /// Side length used by TileGrid.ToQuadCells to choose the top-level nodes for a segment's
    /// bounds.
    /// </summary>
    private readonly double cellSize;

    /// <summary>
    /// Segments longer than this are kept in the flat set instead of the grid.
    /// </summary>
    private readonly double splitThreshold;

    /// <summary>
    /// Largest count a leaf bucket may hold after an add; one more triggers ExpandPreferred.
    /// </summary>
    private readonly int capacity;

    private readonly NodeIndex<HashSet<PointPair2>> buckets;

    /// <summary>
    /// Holds only the segments longer than the split threshold.
    /// </summary>
    private readonly HashSet<PointPair2> points;

    public SpatialIndex(double cellSize, int capacity, double splitThreshold)
    {
        this.splitThreshold = splitThreshold;
        this.capacity = capacity;
        this.points = new HashSet<PointPair2>();
        this.buckets = new NodeIndex<HashSet<PointPair2>>(cellSize);
        this.cellSize = cellSize;
    }

    public double GetCellSize()
    {
        return this.cellSize;
    }

    public double GetSplitThreshold()
    {
        return this.splitThreshold;
    }

    public int GetCapacity()
    {
        return this.capacity;
    }

    public NodeIndex<HashSet<PointPair2>> GetIndex()
    {
        return this.buckets;
    }

    public HashSet<PointPair2> GetItems()
    {
        return this.points;
    }

    public void Insert(IEnumerable<PointPair2> points)
    {
        foreach (PointPair2 point in points)
        {
            this.Insert(point);
        }
    }

    public void Insert(PointPair2 point)
    {
        // Normalizing first keeps Insert and Remove2 in step, so one segment given in either form
        // is stored and removed under the same value.
        point = GeometryExtensions3.NormalizeSegment(point);
        if (point.Length() > this.GetSplitThreshold())
        {
            if (!this.GetItems().Contains(point))
            {
                this.GetItems().Add(point);
            }
            return;
        }
        // A segment whose bounds span several top-level cells is added under each of them, and
        // top-level nodes are registered the first time they are needed.
        foreach (VersionTriple node in this.GetNodesFor(point))
        {
            if (!this.GetIndex().IsRegistered(node))
            {
                this.GetIndex().Register(node);
            }
            this.InsertPoint(point, node);
        }
    }

    public void Remove2(PointPair2 point)
    {
        point = GeometryExtensions3.NormalizeSegment(point);
        // This uses the same length test as Insert, so removal looks in the same place the segment
        // was stored.
        if (point.Length() > this.GetSplitThreshold())
        {
            this.GetItems().Remove(point);
            return;
        }
        foreach (VersionTriple node in this.GetNodesFor(point))
        {
            this.RemovePoint(point, node);
        }
    }

    public IReadOnlyList<VersionTriple> GetNodesFor(PointPair2 point)
    {
        Rectangle2 bounds = GeometryExtensions4.ToSegmentGeometry(point);
        IReadOnlyList<VersionTriple> nodes = TileGrid.ToQuadCells(bounds, this.GetCellSize());
        return nodes;
    }

    private void RemovePoint(PointPair2 point, VersionTriple node)
    {
        // The check stops the walk at unregistered top-level nodes. Child nodes are reached only
        // by recursion, after the parent passed this check. Emptied buckets are not merged back
        // into their parent.
        if (node.GetPatch() != 0 || this.GetIndex().IsRegistered(node))
        {
            if (!GeometryExtensions.IntersectsRay2D(this.GetIndex().GetRelation(node), point))
            {
                return;
            }
            if (this.GetIndex().ContainsInstance(node))
            {
                this.GetIndex().GetInstance(node).Remove(point);
                return;
            }
            foreach (VersionTriple child in TileGrid.Children2D(node))
            {
                this.RemovePoint(point, child);
            }
        }
    }

    /// <summary>
    /// Walks down from a node, checking each node's rectangle with IntersectsRay2D. The segment
    /// goes into the leaf bucket, or else the walk recurses into the node's four-way children. It
    /// returns true only when this node itself is a leaf that took the segment; callers ignore the
    /// result.
    /// </summary>
    private bool InsertPoint(PointPair2 point, VersionTriple node)
    {
        if (GeometryExtensions.IntersectsRay2D(this.GetIndex().GetRelation(node), point))
        {
            if (this.GetIndex().ContainsInstance(node))
            {
                HashSet<PointPair2> h = this.GetIndex().GetInstance(node);
                h.Add(point);
                // For example, with capacity 4, the fifth segment added to a bucket splits that
                // node.
                if (h.Count > this.GetCapacity())
                {
                    this.ExpandPreferred(node, h);
                }
                return true;
            }
            foreach (VersionTriple child in TileGrid.Children2D(node))
            {
                this.InsertPoint(point, child);
            }
        }
        return false;
    }

    /// <summary>
    /// Children from ReplaceWithChildren get their buckets from the index. Each segment goes to
    /// every child whose rectangle it touches, so one segment can land in more than one child.
    /// </summary>
    private void ExpandPreferred(VersionTriple node, HashSet<PointPair2> points)
    {
        foreach (VersionTriple child in this.GetIndex().ReplaceWithChildren(node))
        {
            Rectangle2 bounds = this.GetIndex().GetRelation(child);
            HashSet<PointPair2> buckets = this.GetIndex().GetInstance(child);
            foreach (PointPair2 p in points)
            {
                if (GeometryExtensions.IntersectsRay2D(bounds, p))
                {
                    buckets.Add(p);
                }
            }
        }
    }
}
