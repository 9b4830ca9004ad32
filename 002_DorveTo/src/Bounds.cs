using System;
using System.Collections.Generic;

/// <summary>
/// An axis-aligned rectangle in the plane, kept as left, bottom, right and top. A new one is empty
/// (inverted) until a point or another rectangle is taken in.
/// </summary>
internal sealed class Bounds
{
    private double xmin;
    private double ymin;
    private double xmax;
    private double ymax;

    public Bounds()
    {
        xmin = ymin = double.MaxValue;
        xmax = ymax = -double.MaxValue;
    }

    public Bounds(double left, double bottom, double width, double height)
    {
        if (width < 0d || height < 0d)
        {
            throw new ArgumentException("A rectangle has no negative width or height.");
        }
        xmin = left;
        ymin = bottom;
        xmax = left + width;
        ymax = bottom + height;
    }

    public double Left => xmin;

    public double Right => xmax;

    public double Bottom => ymin;

    public double Top => ymax;

    public double Width => xmax - xmin;

    public double Height => ymax - ymin;

    /// <summary>
    /// Grows to take in the points.
    /// </summary>
    public void Include(IEnumerable<Point2D4> points)
    {
        foreach (Point2D4 point in points)
        {
            Include(point.X, point.Y);
        }
    }

    /// <summary>
    /// Grows to take in the other rectangle.
    /// </summary>
    public void Include(Bounds other)
    {
        Include(other.xmin, other.ymin);
        Include(other.xmax, other.ymax);
    }

    private void Include(double x, double y)
    {
        xmin = Math.Min(xmin, x);
        ymin = Math.Min(ymin, y);
        xmax = Math.Max(xmax, x);
        ymax = Math.Max(ymax, y);
    }

    /// <summary>
    /// True when the point lies inside or on the border.
    /// </summary>
    public bool ContainsPoint(Point2D4 point)
    {
        return xmin <= point.X && point.X <= xmax && ymin <= point.Y && point.Y <= ymax;
    }

    public bool IsOutside(Point2D4 point) => !ContainsPoint(point);
}
