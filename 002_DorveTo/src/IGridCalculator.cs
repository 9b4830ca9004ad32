using System.Collections.Generic;

/// <summary>
/// Lays points out inside a boundary at a spacing, turned by an angle: on a rotated square grid or
/// on an offset (hexagonal) one.
/// </summary>
internal interface IGridCalculator
{
    IEnumerable<Point2D> GetRotatedPath(ReadOnlyPointList path, double spacing, double angle);

    IEnumerable<Point2D> GetOffsetPath(ReadOnlyPointList path, double spacing, double angle);
}
