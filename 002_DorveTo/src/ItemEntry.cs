using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;

/// <summary>
/// How to build the terrain of one terrain state: its index, the sampling interval and base
/// elevation, the axis directions, and a factory for the terrain layers (made anew on each call,
/// so each surface cache owns its own).
/// </summary>
internal sealed class ItemEntry
{
    private readonly int index;
    private readonly double surfaceInterval;
    private readonly double surfaceElevation;
    private readonly CoordinateSystemAxisX axisX;
    private readonly CoordinateSystemAxisY axisY;
    private readonly Func<IList<IEventSubscriber>> subscribers;

    public ItemEntry(int index, double surfaceInterval, double surfaceElevation, CoordinateSystemAxisX axisX, CoordinateSystemAxisY axisY, Func<IList<IEventSubscriber>> subscribers)
    {
        this.index = index;
        this.surfaceInterval = surfaceInterval;
        this.surfaceElevation = surfaceElevation;
        this.axisX = axisX;
        this.axisY = axisY;
        this.subscribers = subscribers;
    }

    public int Index() => index;

    public double SurfaceInterval() => surfaceInterval;

    public double SurfaceElevation() => surfaceElevation;

    public CoordinateSystemAxisX AxisX() => axisX;

    public CoordinateSystemAxisY AxisY() => axisY;

    public Func<IList<IEventSubscriber>> Subscribers() => subscribers;
}
