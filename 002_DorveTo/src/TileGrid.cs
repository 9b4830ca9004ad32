/*
 * Maps points and boxes to integer grid cells and navigates the cell hierarchy, 2D through
 * VersionTriple (major, minor, patch as x, y, level) and 3D through RenderRect (left, top, ZIndex,
 * height as x, y, z, level). Level 0 cells have side blockSize and each level halves it, so
 * children double a cell's coordinates and the parent floors them in half. Range conversions
 * return level 0 cells only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class TileGrid
{
    public static IReadOnlyList<RenderRect> ToOctreeCells(Envelope envelope, double blockSize)
    {
        // Floor makes both ends inclusive and rounds negatives down: with blockSize 1, x from -0.5
        // to 2.0 gives columns -1 through 2, since a max on a cell edge takes the next cell too.
        int xStart = (int)Math.Floor(envelope.GetMinX() / blockSize);
        int xEnd = (int)Math.Floor(envelope.GetMaxX() / blockSize);
        int yStart = (int)Math.Floor(envelope.GetMinY() / blockSize);
        int yEnd = (int)Math.Floor(envelope.GetMaxY() / blockSize);
        int zStart = (int)Math.Floor(envelope.GetMinZ() / blockSize);
        int zEnd = (int)Math.Floor(envelope.GetMaxZ() / blockSize);
        List<RenderRect> cells = new List<RenderRect>();
        for (int x = xStart; x <= xEnd; x++) for (int y = yStart; y <= yEnd; y++)
                for (int z = zStart; z <= zEnd; z++)
                    cells.Add(new RenderRect(x, y, z, 0));
        return cells;
    }

    public static IReadOnlyList<VersionTriple> ToQuadCells(Rectangle2 rectangle, double blockSize)
    {
        int xStart = (int)Math.Floor(rectangle.GetMinX() / blockSize);
        int xEnd = (int)Math.Floor(rectangle.GetMaxX() / blockSize);
        int yStart = (int)Math.Floor(rectangle.GetMinY() / blockSize);
        int yEnd = (int)Math.Floor(rectangle.GetMaxY() / blockSize);
        List<VersionTriple> cells = new List<VersionTriple>();
        for (int x = xStart; x <= xEnd; x++) for (int y = yStart; y <= yEnd; y++)
                cells.Add(new VersionTriple(x, y, 0));
        return cells;
    }

    /// <summary>
    /// Floor puts -0.5 with blockSize 1 in cell -1, not 0 as truncation would.
    /// </summary>
    public static VersionTriple ToCell(Point2D point, double blockSize) =>
        new VersionTriple(
            (int)Math.Floor(point.X / blockSize),
            (int)Math.Floor(point.Y / blockSize),
            0);

    public static RenderRect ToOctreeCell(Vector32 point, double blockSize) =>
        new RenderRect(
            (int)Math.Floor(point.X / blockSize),
            (int)Math.Floor(point.Y / blockSize),
            (int)Math.Floor(point.Z / blockSize),
            0);

    /// <summary>
    /// Takes the level 0 cells covering the region's bounding rectangle and keeps those whose
    /// square GeometryExtensions.IntersectsRay2D accepts with the region.
    /// </summary>
    public static IReadOnlyList<VersionTriple> FilterCellsInside(PointPair2 region, double blockSize)
    {
        return ToQuadCells(GeometryExtensions4.ToSegmentGeometry(region), blockSize)
            .Where(cell => GeometryExtensions.IntersectsRay2D(ToBounds2D(cell, blockSize), region))
            .ToList();
    }

    /// <summary>
    /// Side is blockSize / 2^level; for blockSize 8 and level 2 the side is 2, so x index 3 spans 6
    /// to 8.
    /// </summary>
    public static Envelope ToBounds3D(this RenderRect cell, double blockSize)
    {
        double size = CellSize(cell.Height(), blockSize);
        double xMin = cell.Left() * size;
        double xMax = xMin + size;
        double yMin = cell.Top() * size;
        double yMax = yMin + size;
        double zMin = cell.ZIndex * size;
        double zMax = zMin + size;
        return new Envelope(xMin, yMin, zMin, xMax, yMax, zMax);
    }

    public static Rectangle2 ToBounds2D(this VersionTriple cell, double blockSize)
    {
        double size = CellSize(cell.GetPatch(), blockSize);
        double xMin = cell.GetMajor() * size;
        double xMax = xMin + size;
        double yMin = cell.GetMinor() * size;
        double yMax = yMin + size;
        return new Rectangle2(xMin, yMin, xMax, yMax);
    }

    public static double CellSize(int level, double blockSize) => blockSize / Math.Pow(2d, level);

    /// <summary>
    /// Integer division truncates toward zero, so negatives are lowered by one first: -3 becomes -2
    /// and -4 becomes -2, matching floor(-1.5) and floor(-2).
    /// </summary>
    public static RenderRect Parent3D(this RenderRect cell)
    {
        int x = cell.Left() >= 0 ? cell.Left() / 2 : (cell.Left() - 1) / 2;
        int y = cell.Top() >= 0 ? cell.Top() / 2 : (cell.Top() - 1) / 2;
        int z = cell.ZIndex >= 0 ? cell.ZIndex / 2 : (cell.ZIndex - 1) / 2;
        return new RenderRect(x, y, z, cell.Height() - 1);
    }

    /// <summary>
    /// Returns true when other is a coarser cell containing this one: this cell's coordinates are
    /// floor-halved level by level and must equal other's once the levels meet; false when other is
    /// at the same or a finer level.
    /// </summary>
    public static bool IsAncestorOf3D(this RenderRect cell, RenderRect other)
    {
        int x = cell.Left();
        int y = cell.Top();
        int z = cell.ZIndex;
        int level = cell.Height();
        int otherX = other.Left();
        int otherY = other.Top();
        int otherZ = other.ZIndex;
        int otherLevel = other.Height();
        while (level > otherLevel)
        {
            // Floor halving never changes a coordinate's sign, so testing the original cell's sign
            // equals testing the current value.
            x = cell.Left() >= 0 ? x : x - 1;
            y = cell.Top() >= 0 ? y : y - 1;
            z = cell.ZIndex >= 0 ? z : z - 1;
            x /= 2;
            y /= 2;
            z /= 2;
            level--;
            if (x == otherX && y == otherY && z == otherZ && level == otherLevel)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the eight level+1 children, x varying fastest, then y, then z.
    /// </summary>
    public static RenderRect[] Children3D(this RenderRect cell)
    {
        int xLow = cell.Left() * 2;
        int xHigh = xLow + 1;
        int yLow = cell.Top() * 2;
        int yHigh = yLow + 1;
        int zLow = cell.ZIndex * 2;
        int zHigh = zLow + 1;
        int level = cell.Height() + 1;
        return new[]
        {
            new RenderRect(xLow, yLow, zLow, level),
            new RenderRect(xHigh, yLow, zLow, level),
            new RenderRect(xLow, yHigh, zLow, level),
            new RenderRect(xHigh, yHigh, zLow, level),
            new RenderRect(xLow, yLow, zHigh, level),
            new RenderRect(xHigh, yLow, zHigh, level),
            new RenderRect(xLow, yHigh, zHigh, level),
            new RenderRect(xHigh, yHigh, zHigh, level)
        };
    }

    public static VersionTriple Parent2D(this VersionTriple cell)
    {
        int x = cell.GetMajor() >= 0 ? cell.GetMajor() / 2 : (cell.GetMajor() - 1) / 2;
        int y = cell.GetMinor() >= 0 ? cell.GetMinor() / 2 : (cell.GetMinor() - 1) / 2;
        return new VersionTriple(x, y, cell.GetPatch() - 1);
    }

    /// <summary>
    /// Same check as IsAncestorOf3D in two dimensions: true only when other contains this cell.
    /// </summary>
    public static bool IsAncestorOf2D(this VersionTriple cell, VersionTriple other)
    {
        int x = cell.GetMajor();
        int y = cell.GetMinor();
        int level = cell.GetPatch();
        int otherX = other.GetMajor();
        int otherY = other.GetMinor();
        int otherLevel = other.GetPatch();
        while (level > otherLevel)
        {
            x = x >= 0 ? x : x - 1;
            y = y >= 0 ? y : y - 1;
            x /= 2;
            y /= 2;
            level--;
            if (x == otherX && y == otherY && level == otherLevel)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Four level+1 children, x varying before y.
    /// </summary>
    public static VersionTriple[] Children2D(this VersionTriple cell)
    {
        int x = cell.GetMajor() * 2;
        int y = cell.GetMinor() * 2;
        int level = cell.GetPatch() + 1;
        return new[]
        {
            new VersionTriple(x, y, level),
            new VersionTriple(x + 1, y, level),
            new VersionTriple(x, y + 1, level),
            new VersionTriple(x + 1, y + 1, level)
        };
    }
}
