/*
 * Adapts Vector32 values to ISpatialIndex by turning them into Point2D values and segments,
 * handing triangle area to TriangleGeometry and exposing the wrapped ItemSequence.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal class CoordinateAdapter : ISpatialIndex<Vector32>
{
    private readonly ItemSequence items;

    public CoordinateAdapter(ItemSequence items)
    {
        this.items = items;
    }

    [SpecialName]
    public bool IsEmpty()
    {
        return true;
    }

    public PointPair2 GetSegment(Vector32 start, Vector32 end)
    {
        return new PointPair2(new Point2D(start.X, start.Y), new Point2D(end.X, end.Y));
    }

    public Point2D GetNearest(Vector32 point)
    {
        return GeometryHelper.ToPoint2D(point);
    }

    /// <summary>
    /// Virtual, so a subclass can replace the area calculation.
    /// </summary>
    public virtual double ComputeArea(Vector32 a, Vector32 b, Vector32 c)
    {
        return TriangleGeometry.Area(a, b, c);
    }

    public IEnumerable<Vector32> GetItems()
    {
        // Returns the sequence given to the constructor, not a copy.
        return this.items;
    }
}
