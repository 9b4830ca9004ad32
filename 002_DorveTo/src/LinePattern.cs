using System;
using DorveTo.Core.Engine.Domain.Navigation;

/// <summary>
/// Fly pattern that sweeps the camera to and fro along the level line through its start, square to
/// the view of the centre, always looking at the centre. The sweep reaches the start's horizontal
/// distance to the centre on each side. SetLongitude advances by a fraction of one full sweep
/// (there and back), SetLatitude by a distance; without looping it stops at the end of one sweep.
/// </summary>
internal sealed class LinePattern : IMapViewState
{
    private readonly Vector32 _start;
    private readonly Vector32 _center;
    private readonly double _sideX;
    private readonly double _sideY;
    private readonly double _reach;
    private readonly Func<Direction3D, Quaternion> _lookRotation;
    private double _travelled;
    private bool _loop = true;

    public LinePattern(Position start, Vector32 center, Func<Direction3D, Quaternion> lookRotation)
    {
        _start = start.Location;
        _center = center;
        _lookRotation = lookRotation;
        double dx = center.X - _start.X;
        double dy = center.Y - _start.Y;
        _reach = Math.Sqrt(dx * dx + dy * dy);
        // The line runs square to the horizontal view of the centre; straight above it, along X.
        _sideX = _reach > 0d ? -dy / _reach : 1d;
        _sideY = _reach > 0d ? dx / _reach : 0d;
    }

    Vector32? IMapViewState.GetLastSelection()
    {
        return _center;
    }

    void IMapViewState.SetLatitude(double step)
    {
        // One sweep covers four reaches: out to one side, back through the start to the other, back.
        Advance(_reach > 0d ? step / (4d * _reach) : 0d);
    }

    void IMapViewState.SetLongitude(double fraction)
    {
        Advance(fraction);
    }

    Position IMapViewState.GetPosition()
    {
        double offset = _reach * Math.Sin(_travelled * 2d * Math.PI);
        Vector32 location = new Vector32(_start.X + _sideX * offset, _start.Y + _sideY * offset, _start.Z);
        return new Position(location, _lookRotation(CirclePattern.LookDirection(location, _center)));
    }

    void IMapViewState.SetAutoCenter(bool loop)
    {
        _loop = loop;
    }

    private void Advance(double fraction)
    {
        _travelled += fraction;
        if (!_loop && _travelled > 1d)
            _travelled = 1d;
    }
}
