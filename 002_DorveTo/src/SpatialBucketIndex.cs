/*
 * Answers whether a point lies inside a polygon. Polygons under 100 points are tested whole.
 * Larger ones are clipped to a grid over their bounding box, and AddBucket splits any cell whose
 * clipped pieces exceed 150 points into child cells, down to level 5. Contains finds the point's
 * cell, descends a level at a time until it meets a stored bucket, and tests only that bucket's
 * pieces.
 */
using System.Collections.Generic;
using System.Linq;

sealed class SpatialBucketIndex
{
    private readonly IReadOnlyDictionary<VersionTriple, List<ReadOnlyPointList>> buckets;
    private readonly IReadOnlyList<VersionTriple> cells;
    private readonly double resolution;
    private readonly bool isSmallDataset;
    private readonly Rectangle2 boundingBox;
    private readonly ReadOnlyPointList polygon;

    public SpatialBucketIndex(ReadOnlyPointList polygonClipper)
    {
        polygon = polygonClipper;
        // Small polygons leave cells, buckets and boundingBox unset, so the members that use them
        // check this flag first.
        isSmallDataset = polygonClipper.Count < 100;
        if (isSmallDataset)
        {
            cells = null;
            return;
        }
        boundingBox = GeometryExtensions5.ToShape(polygonClipper);
        // A 60 by 30 box gives a resolution of 15.
        resolution = (boundingBox.GetWidth() + boundingBox.GetHeight()) / 6;
        var density = TileGrid.ToQuadCells(boundingBox, resolution);
        var nodes = new Dictionary<VersionTriple, List<ReadOnlyPointList>>();
        foreach (var cell in density)
        {
            AddBucket(cell, nodes, resolution, new List<ReadOnlyPointList>() { polygonClipper });
        }
        cells = density;
        buckets = nodes;
    }

    public ReadOnlyPointList GetAllItems()
    {
        return polygon;
    }

    public List<ReadOnlyPointList> GetAllBucketItems()
    {
        // A small polygon has no buckets; like Contains, it stands whole for itself.
        if (isSmallDataset)
        {
            return new List<ReadOnlyPointList>() { GetAllItems() };
        }
        var items = new List<ReadOnlyPointList>();
        foreach (var bucket in buckets.Values)
        {
            items.AddRange(bucket);
        }
        return items;
    }

    public bool Contains(Point2D coordinate)
    {
        if (isSmallDataset)
        {
            return GeometryExtensions5.ContainsPoint(GetAllItems(), coordinate);
        }
        // Points outside the box are rejected before any cell lookup.
        if (!GeometryExtensions.ContainsPoint(boundingBox, coordinate))
        {
            return false;
        }
        var cell = TileGrid.ToCell(coordinate, resolution);
        return Contains(cell, coordinate);
    }

    private bool Contains(VersionTriple cell, Point2D coordinate)
    {
        // This bounds the descent: beyond level 5 the point counts as outside.
        if (cell.GetPatch() > 5)
        {
            return false;
        }
        if (buckets.ContainsKey(cell))
        {
            foreach (var part in buckets[cell])
            {
                if (GeometryExtensions5.ContainsPoint(part, coordinate))
                {
                    return true;
                }
            }
            // A stored bucket is final, so a miss here is false, even when the bucket is empty.
            return false;
        }
        // Otherwise the point's cell one level finer is looked up, keeping the recomputed major
        // and minor and setting the new level.
        int level = cell.GetPatch() + 1;
        double size = TileGrid.CellSize(level, resolution);
        var next = TileGrid.ToCell(coordinate, size);
        next = new VersionTriple(next.GetMajor(), next.GetMinor(), level);
        return Contains(next, coordinate);
    }

    private static void AddBucket(VersionTriple cell, Dictionary<VersionTriple, List<ReadOnlyPointList>> target, double size, IReadOnlyList<ReadOnlyPointList> polygons)
    {
        var bounds = GeometryExtensions.Corners(TileGrid.ToBounds2D(cell, size));
        var clipped = new List<ReadOnlyPointList>();
        foreach (var part in polygons)
        {
            clipped.AddRange(PathMerger.ClipPath(bounds, part));
        }
        // Children receive the pieces already clipped to this cell, so each level clips less. More
        // than 150 points below level 5 splits the cell; otherwise the pieces, possibly none, are
        // stored.
        if (clipped.Sum(i => i.Count) > 150 && cell.GetPatch() < 5)
        {
            foreach (var child in TileGrid.Children2D(cell))
            {
                AddBucket(child, target, size, clipped);
            }
            return;
        }
        // Dictionary.Add throws if two cells map to the same key.
        target.Add(cell, clipped);
    }
}
