using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A uniform spatial grid hash to accelerate point queries in 2D space.
/// Useful for finding the nearest point to a given segment without testing each point in the set.
/// </summary>
internal sealed class PointGrid
{
    private readonly HashSet<Point2D>[,] _hash;
    private readonly Rectangle2 _extent;
    private readonly double _cellSideLength;
    private readonly int _horizontalGridCount;
    private readonly int _verticalGridCount;

    public PointGrid(IEnumerable<Point2D> points)
    {
        // 1. Prepare the points
        var allPoints = points.ToList();
        Rectangle2 data_extent = GeometryExtensions.BoundsOf(allPoints);
        int pointCount = allPoints.Count;
        // Cells are sized so each holds about 64 points on average; e.g. 6400 points over a 100 x
        // 100 extent give a cell area of 100 and a side of 10. The 0.1 floor keeps the side above
        // zero when all points are collinear or identical.
        double squareSectionArea = Math.Max(0.1, data_extent.GetArea()) * (64.0 / pointCount);
        _cellSideLength = Math.Sqrt(squareSectionArea);
        // Adding one column keeps the last point inside the grid, since truncation alone would
        // leave the maximum coordinate one past the last cell.
        _horizontalGridCount = 1 + (int)(data_extent.GetWidth() / _cellSideLength);
        _verticalGridCount = 1 + (int)(data_extent.GetHeight() / _cellSideLength);

        // 2. Build the hash table
        double hashMaxX = data_extent.GetMinX() + _cellSideLength * ColumnCount();
        double hashMaxY = data_extent.GetMinY() + _cellSideLength * RowCount();
        _extent = new Rectangle2(data_extent.GetMinX(), data_extent.GetMinY(), hashMaxX, hashMaxY);
        // Cells are indexed [row, column], so the Y index comes first in every array access.
        _hash = new HashSet<Point2D>[RowCount(), ColumnCount()];
        for (int v = 0; v < RowCount(); v++)
        {
            for (int h = 0; h < ColumnCount(); h++)
            {
                _hash[v, h] = new HashSet<Point2D>();
            }
        }

        foreach (Point2D pt in allPoints)
        {
            AddPoint(pt);
        }
    }

    /// <summary>
    /// The number of horizontal grid columns.
    /// </summary>
    public int ColumnCount()
    {
        return _horizontalGridCount;
    }

    /// <summary>
    /// The number of vertical grid rows.
    /// </summary>
    public int RowCount()
    {
        return _verticalGridCount;
    }

    /// <summary>
    /// Add a point to the hash.
    /// Returns a value indicating whether the addition was a success.
    /// This function returns <c>false</c> if the point is already in the hash.
    /// </summary>
    public bool AddPoint(Point2D pt)
    {
        return FindHashSet(pt).Add(pt);
    }

    /// <summary>
    /// Remove a point from the hash.
    /// Returns a value indicating whether the operation was a success.
    /// This function returns <c>false</c> if the point could not be found.
    /// </summary>
    /// <param name="pt">The point to remove.</param>
    public bool RemovePoint(Point2D pt)
    {
        return FindHashSet(pt).Remove(pt);
    }

    /// <summary>
    /// Get the nearest point to a segment whose projection falls strictly between the segment's ends.
    /// Returns a tuple containing the nearest point and the distance to that point.
    /// If no such point exists in the hash, the nearest point will be null.
    /// </summary>
    public Tuple<Point2D?, double> FindNearest(PointPair2 segment)
    {
        // Determine the extents of cells directly containing the segment.
        Rectangle2 queryCell = GeometryExtensions4.ToSegmentGeometry(segment);
        // Coordinates outside the grid clamp to the border cells, so a segment reaching past the
        // data still starts its search from valid cells.
        int minHorizIndex = GetHorizontalIndex(queryCell.GetMinX());
        int maxHorizIndex = GetHorizontalIndex(queryCell.GetMaxX());
        int minVertIndex = GetVerticalIndex(queryCell.GetMinY());
        int maxVertIndex = GetVerticalIndex(queryCell.GetMaxY());

        // Find the minimum distance among the points in target cells.
        Point2D nearestPoint = Point2D.Empty();
        double nearestDistance = double.MaxValue;

        // Search the columns covered by the segment first.
        for (int h = minHorizIndex; h <= maxHorizIndex; h++)
        {
            for (int v = minVertIndex; v <= maxVertIndex; v++)
            {
                // Covered cells are always searched in full, since any of them may hold a point at
                // distance zero.
                UpdateMinDist(v, h, segment, ref nearestPoint, ref nearestDistance);
            }

            // Search below the covered rows.
            Point2D pt = new Point2D(_extent.GetMinX() + h * _cellSideLength, queryCell.GetMinY());
            Func<Rectangle2, Point2D> getEdgePoint = (cell) => new Point2D(cell.GetMinX(), cell.GetMaxY());
            // The walk stops once the nearest edge of the next cell is farther from the
            // segment's bounding box than the best match so far.
            Interrogate(segment, pt, minVertIndex, h, ref nearestPoint, ref nearestDistance, getEdgePoint, false);

            // Search above the covered rows.
            pt = new Point2D(_extent.GetMinX() + h * _cellSideLength, queryCell.GetMaxY());
            getEdgePoint = (cell) => new Point2D(cell.GetMinX(), cell.GetMinY());
            Interrogate(segment, pt, maxVertIndex, h, ref nearestPoint, ref nearestDistance, getEdgePoint, true);
        }

        // Search the columns west of the segment while they may hold a nearer point.
        int emptyLeftIndex = minHorizIndex - 1;
        // This is the gap from the segment's west edge to the east edge of the candidate column,
        // and it only grows as columns move west, so once it reaches the best distance no farther
        // column can improve on it.
        double leftDistance = queryCell.GetMinX() - (_extent.GetMinX() + (emptyLeftIndex + 1) * _cellSideLength);
        while (emptyLeftIndex >= 0 && leftDistance < nearestDistance)
        {
            for (int v = minVertIndex; v <= maxVertIndex; v++)
            {
                UpdateMinDist(v, emptyLeftIndex, segment, ref nearestPoint, ref nearestDistance);
            }

            // Search below the covered rows.
            Point2D pt = new Point2D(queryCell.GetMinX(), queryCell.GetMinY());
            Func<Rectangle2, Point2D> getEdgePoint = (cell) => new Point2D(cell.GetMaxX(), cell.GetMaxY());
            Interrogate(segment, pt, minVertIndex, emptyLeftIndex, ref nearestPoint, ref nearestDistance, getEdgePoint, false);

            // Search above the covered rows.
            pt = new Point2D(queryCell.GetMinX(), queryCell.GetMaxY());
            getEdgePoint = (cell) => new Point2D(cell.GetMaxX(), cell.GetMinY());
            Interrogate(segment, pt, maxVertIndex, emptyLeftIndex, ref nearestPoint, ref nearestDistance, getEdgePoint, true);

            emptyLeftIndex--;
            leftDistance = queryCell.GetMinX() - (_extent.GetMinX() + (emptyLeftIndex + 1) * _cellSideLength);
        }

        // Search the columns east of the segment while they may hold a nearer point.
        int emptyRightIndex = maxHorizIndex + 1;
        // The mirror of the westward gap: the distance from the segment's east edge to the west
        // edge of the candidate column.
        double rightDistance = _extent.GetMinX() + emptyRightIndex * _cellSideLength - queryCell.GetMaxX();
        while (emptyRightIndex < ColumnCount() && rightDistance < nearestDistance)
        {
            for (int v = minVertIndex; v <= maxVertIndex; v++)
            {
                UpdateMinDist(v, emptyRightIndex, segment, ref nearestPoint, ref nearestDistance);
            }

            // Search below the covered rows.
            Point2D pt = new Point2D(queryCell.GetMaxX(), queryCell.GetMinY());
            Func<Rectangle2, Point2D> getEdgePoint = (cell) => new Point2D(cell.GetMinX(), cell.GetMaxY());
            Interrogate(segment, pt, minVertIndex, emptyRightIndex, ref nearestPoint, ref nearestDistance, getEdgePoint, false);

            // Search above the covered rows.
            pt = new Point2D(queryCell.GetMaxX(), queryCell.GetMaxY());
            getEdgePoint = (cell) => new Point2D(cell.GetMinX(), cell.GetMinY());
            Interrogate(segment, pt, maxVertIndex, emptyRightIndex, ref nearestPoint, ref nearestDistance, getEdgePoint, true);

            emptyRightIndex++;
            rightDistance = _extent.GetMinX() + emptyRightIndex * _cellSideLength - queryCell.GetMaxX();
        }

        // double.MaxValue is left only when no point projected strictly inside the segment, so a
        // null point comes with a distance of double.MaxValue.
        if (nearestDistance != double.MaxValue)
        {
            return new Tuple<Point2D?, double>(nearestPoint, nearestDistance);
        }
        return new Tuple<Point2D?, double>(null, nearestDistance);
    }

    private void UpdateMinDist(int vertIndex, int horizIndex, PointPair2 segment,
        ref Point2D nearestPoint, ref double nearestDist)
    {
        foreach (Point2D pointInCell in _hash[vertIndex, horizIndex])
        {
            Point2D projectedPoint = GeometryExtensions3.ProjectPoint(segment, pointInCell, true);
            // Points whose projection lands on either endpoint are skipped, so only points lying
            // strictly beside the segment can be chosen.
            if (projectedPoint == segment.Start)
            {
                continue;
            }

            if (projectedPoint != segment.End)
            {
                double dist = GeometryHelper.Distance(projectedPoint, pointInCell);
                // Strict less-than keeps the first point found when two are equally near.
                if (dist < nearestDist)
                {
                    nearestPoint = pointInCell;
                    nearestDist = dist;
                }
            }
        }
    }

    private void Interrogate(PointPair2 segment, Point2D cornerPoint,
        int vertIndex, int horizIndex,
        ref Point2D nearestPoint, ref double nearestDistance,
        Func<Rectangle2, Point2D> getEdgePoint,
        bool extendPositive)
    {
        // Walk the rows outside the searched ones while they may hold a nearer point.
        int nextVertIndex = extendPositive ? vertIndex + 1 : vertIndex - 1;
        // The index may fall outside the grid here; the extent is still computed arithmetically,
        // and the loop bounds check stops before that cell is read.
        Rectangle2 outsideExtent = GetHashExtent(nextVertIndex, horizIndex);
        Point2D outsidePoint = getEdgePoint(outsideExtent);
        double outsideDistance = GeometryHelper.Distance(cornerPoint, outsidePoint);

        while (nextVertIndex >= 0 && nextVertIndex < RowCount() && outsideDistance < nearestDistance)
        {
            UpdateMinDist(nextVertIndex, horizIndex, segment, ref nearestPoint, ref nearestDistance);
            nextVertIndex = extendPositive ? nextVertIndex + 1 : nextVertIndex - 1;
            outsideExtent = GetHashExtent(nextVertIndex, horizIndex);
            outsidePoint = getEdgePoint(outsideExtent);
            outsideDistance = GeometryHelper.Distance(cornerPoint, outsidePoint);
        }
    }

    private Rectangle2 GetHashExtent(int hashRow, int hashColumn)
    {
        double minX = _extent.GetMinX() + hashColumn * _cellSideLength;
        double minY = _extent.GetMinY() + hashRow * _cellSideLength;
        return new Rectangle2(minX, minY, minX + _cellSideLength, minY + _cellSideLength);
    }

    private HashSet<Point2D> FindHashSet(Point2D pt)
    {
        int horiz = GetHorizontalIndex(pt.X);
        int vert = GetVerticalIndex(pt.Y);
        return _hash[vert, horiz];
    }

    private int GetHorizontalIndex(double x)
    {
        const int minHorizontalIndex = 0;
        int maxHorizintalIndex = ColumnCount() - 1;
        // Position is scaled by width times column count, which matches division by the cell side
        // because the extent spans exactly ColumnCount cells.
        return Math.Max(minHorizontalIndex, Math.Min(maxHorizintalIndex,
            (int)((x - _extent.GetMinX()) / _extent.GetWidth() * ColumnCount())));
    }

    private int GetVerticalIndex(double y)
    {
        const int minVerticalIndex = 0;
        int maxVerticalIndex = RowCount() - 1;
        return Math.Max(minVerticalIndex, Math.Min(maxVerticalIndex, 
            (int)((y - _extent.GetMinY()) / _extent.GetHeight() * RowCount())));
    }
}
