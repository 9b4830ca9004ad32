/*
 * Holds the settings for drawing a contour grid: the number of lines, the spacing between them,
 * two colours, the X and Y axes, and a function that yields label subscriptions. The constructor
 * copies each argument into a readonly field, and each accessor returns one field unchanged, so an
 * instance never changes after construction.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;

internal sealed class GridLayout
{
    private readonly int _numberOfContours;
    private readonly double _contourInterval;
    private readonly Func<IList<IDisposableSubscription>> _linearIntersectionsProvider;
    private readonly DorveTo.Core.Common.Toolkit.Color.Color _color;
    private readonly DorveTo.Core.Common.Toolkit.Color.Color _colorndex;
    private readonly CoordinateSystemAxisX _axisX;
    private readonly CoordinateSystemAxisY _axisY;

    public GridLayout(
        int numberOfContours,
        double contourInterval,
        DorveTo.Core.Common.Toolkit.Color.Color color,
        DorveTo.Core.Common.Toolkit.Color.Color colorndex,
        CoordinateSystemAxisX axisX,
        CoordinateSystemAxisY axisY,
        Func<IList<IDisposableSubscription>> linearIntersectionsProvider)
    {
        _numberOfContours = numberOfContours;
        _color = color;
        _colorndex = colorndex;
        _axisX = axisX;
        _axisY = axisY;
        _contourInterval = contourInterval;
        _linearIntersectionsProvider = linearIntersectionsProvider;
    }
    public int LineCount()
    {
        return _numberOfContours;
    }
    public double Spacing()
    {
        return _contourInterval;
    }
    /// <summary>
    /// Returns the stored delegate itself without invoking it, so the list of subscriptions is
    /// produced only when the caller calls it.
    /// </summary>
    public Func<IList<IDisposableSubscription>> LabelSource()
    {
        return _linearIntersectionsProvider;
    }
    /// <summary>
    /// MajorColor returns the color argument and MinorColor returns the colorndex argument.
    /// </summary>
    public DorveTo.Core.Common.Toolkit.Color.Color MajorColor()
    {
        return _color;
    }
    public DorveTo.Core.Common.Toolkit.Color.Color MinorColor()
    {
        return _colorndex;
    }
    public CoordinateSystemAxisX XAxis()
    {
        return _axisX;
    }
    public CoordinateSystemAxisY YAxis()
    {
        return _axisY;
    }
}
