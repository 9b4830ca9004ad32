/*
 * Holds a read-only list of Point2D frames and a fixed pair of a frame with its elevation.
 */
using System.Collections;
using System.Collections.Generic;

public sealed class ReadOnlyFrameList : IReadOnlyList<Point2D>
{
    private readonly List<Point2D> items;

    internal ReadOnlyFrameList(IEnumerable<Point2D> list)
    {
        // Copies the source into a new list, so later changes to the passed sequence do not show
        // through this view.
        items = new List<Point2D>(list);
    }

    public int Count => items.Count;

    public Point2D this[int index] => items[index];

    public IEnumerator<Point2D> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

/// <summary>
/// Both values are set at construction and only read through the getters.
/// </summary>
internal struct FrameSample
{
    private readonly Point2D frame;
    private readonly double elevation;

    public FrameSample(Point2D frame, double elevation)
    {
        this.frame = frame;
        this.elevation = elevation;
    }

    public readonly Point2D GetFrame()
    {
        return frame;
    }

    public readonly double GetElevation()
    {
        return elevation;
    }
}
