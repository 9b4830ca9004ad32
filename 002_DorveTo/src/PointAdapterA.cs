using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// Adapts a polygon to the point reduction without any real indexing, as SurveyPointComparer
/// does for an open path; a polygon is closed, so IsEmpty (read by the reduction as "the points
/// run round") is true.
/// </summary>
internal sealed class PointAdapterA : ISpatialIndex<Point2D>
{
    private readonly ReadOnlyPointList polygon;

    public PointAdapterA(ReadOnlyPointList polygon)
    {
        this.polygon = polygon;
    }

    [SpecialName]
    public bool IsEmpty()
    {
        return true;
    }

    public PointPair2 GetSegment(Point2D start, Point2D end)
    {
        return new PointPair2(start, end);
    }

    public Point2D GetNearest(Point2D point)
    {
        return point;
    }

    public double ComputeArea(Point2D a, Point2D b, Point2D c)
    {
        return TriangleGeometry.Area(a, b, c);
    }

    public IEnumerable<Point2D> GetItems()
    {
        return polygon;
    }
}
