using System;
using DorveTo.Core.Engine.Domain.Navigation;

/// <summary>
/// Fly pattern that circles the camera about a centre at its starting height and distance, always
/// looking at the centre. SetLongitude advances by a fraction of a full turn, SetLatitude by a
/// distance along the circle; without looping the flight stops after one turn.
/// </summary>
internal sealed class CirclePattern : FlightPattern
{
    private readonly double _radius;
    private readonly double _height;
    private readonly double _startAngle;

    public CirclePattern(Position start, Vector32 center, Func<Direction3D, Quaternion> lookRotation)
        : base(center, lookRotation)
    {
        double dx = start.Location.X - center.X;
        double dy = start.Location.Y - center.Y;
        _radius = Math.Sqrt(dx * dx + dy * dy);
        _height = start.Location.Z;
        _startAngle = Math.Atan2(dy, dx);
    }

    // A zero radius has no circumference: the step then turns nothing.
    protected override double FractionOf(double step) => _radius > 0d ? step / (2d * Math.PI * _radius) : 0d;

    protected override Vector32 LocationAt(double turned)
    {
        double angle = _startAngle + turned * 2d * Math.PI;
        return new Vector32(_center.X + _radius * Math.Cos(angle), _center.Y + _radius * Math.Sin(angle), _height);
    }
}
