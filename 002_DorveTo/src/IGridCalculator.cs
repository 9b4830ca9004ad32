using System.Collections.Generic;

/// <summary>
/// Lays out grid points inside a boundary: a rectangular grid, or one whose rows are offset.
/// </summary>
internal interface IGridCalculator
{
    IEnumerable<Point2D> GetRotatedPath(ReadOnlyPointList path, double spacing, double angle);
    IEnumerable<Point2D> GetOffsetPath(ReadOnlyPointList path, double spacing, double angle);
}
