using System;
using DorveTo.Core.Engine.Domain.Navigation;

/// <summary>
/// Fly pattern that sweeps the camera to and fro along the level line through its start, square to
/// the view of the centre, always looking at the centre. The sweep reaches the start's horizontal
/// distance to the centre on each side. SetLongitude advances by a fraction of one full sweep
/// (there and back), SetLatitude by a distance; without looping it stops at the end of one sweep.
/// </summary>
internal sealed class LinePattern : FlightPattern
{
    private readonly Vector32 _start;
    private readonly double _sideX;
    private readonly double _sideY;
    private readonly double _reach;

    public LinePattern(Position start, Vector32 center, Func<Direction3D, Quaternion> lookRotation)
        : base(center, lookRotation)
    {
        _start = start.Location;
        double dx = center.X - _start.X;
        double dy = center.Y - _start.Y;
        _reach = Math.Sqrt(dx * dx + dy * dy);
        // The line runs square to the horizontal view of the centre; straight above it, along X.
        _sideX = _reach > 0d ? -dy / _reach : 1d;
        _sideY = _reach > 0d ? dx / _reach : 0d;
    }

    // One sweep covers four reaches: out to one side, back through the start to the other, back.
    protected override double FractionOf(double step) => _reach > 0d ? step / (4d * _reach) : 0d;

    protected override Vector32 LocationAt(double travelled)
    {
        double offset = _reach * Math.Sin(travelled * 2d * Math.PI);
        return new Vector32(_start.X + _sideX * offset, _start.Y + _sideY * offset, _start.Z);
    }
}
