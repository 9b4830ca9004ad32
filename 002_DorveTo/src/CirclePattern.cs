using System;
using DorveTo.Core.Engine.Domain.Navigation;

/// <summary>
/// Fly pattern that circles the camera about a centre at its starting height and distance, always
/// looking at the centre. SetLongitude advances by a fraction of a full turn, SetLatitude by a
/// distance along the circle; without looping the flight stops after one turn.
/// </summary>
internal sealed class CirclePattern : IMapViewState
{
    private readonly Vector32 _center;
    private readonly double _radius;
    private readonly double _height;
    private readonly double _startAngle;
    private readonly Func<Direction3D, Quaternion> _lookRotation;
    private double _turned;
    private bool _loop = true;

    public CirclePattern(Position start, Vector32 center, Func<Direction3D, Quaternion> lookRotation)
    {
        _center = center;
        _lookRotation = lookRotation;
        double dx = start.Location.X - center.X;
        double dy = start.Location.Y - center.Y;
        _radius = Math.Sqrt(dx * dx + dy * dy);
        _height = start.Location.Z;
        _startAngle = Math.Atan2(dy, dx);
    }

    Vector32? IMapViewState.GetLastSelection()
    {
        return _center;
    }

    void IMapViewState.SetLatitude(double step)
    {
        // A zero radius has no circumference: the step then turns nothing.
        Advance(_radius > 0d ? step / (2d * Math.PI * _radius) : 0d);
    }

    void IMapViewState.SetLongitude(double fraction)
    {
        Advance(fraction);
    }

    Position IMapViewState.GetPosition()
    {
        double angle = _startAngle + _turned * 2d * Math.PI;
        Vector32 location = new Vector32(_center.X + _radius * Math.Cos(angle), _center.Y + _radius * Math.Sin(angle), _height);
        return new Position(location, _lookRotation(LookDirection(location, _center)));
    }

    void IMapViewState.SetAutoCenter(bool loop)
    {
        _loop = loop;
    }

    private void Advance(double fraction)
    {
        _turned += fraction;
        if (!_loop && _turned > 1d)
            _turned = 1d;
    }

    /// <summary>
    /// Straight down when the camera stands on the centre.
    /// </summary>
    internal static Direction3D LookDirection(Vector32 from, Vector32 to)
    {
        try {
            return GeometryHelper.DirectionBetween(from, to);
        }
        catch (Exception) {
            return -Direction3D.UnitZ();
        }
    }
}
