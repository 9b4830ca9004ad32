using System;
using DorveTo.Core.Engine.Domain.Navigation;

/// <summary>
/// What the fly patterns about a centre share: the centre they look at, the share of one round
/// flown so far (SetLongitude advances it by a fraction of a round, SetLatitude by a distance that
/// each pattern turns into a fraction), and the stop after one round when not looping.
/// </summary>
internal abstract class FlightPattern : IMapViewState
{
    protected readonly Vector32 _center;
    private readonly Func<Direction3D, Quaternion> _lookRotation;
    private double _travelled;
    private bool _loop = true;

    protected FlightPattern(Vector32 center, Func<Direction3D, Quaternion> lookRotation)
    {
        _center = center;
        _lookRotation = lookRotation;
    }

    /// <summary>
    /// The fraction of a round that a step of the given distance flies.
    /// </summary>
    protected abstract double FractionOf(double step);

    protected abstract Vector32 LocationAt(double travelled);

    Vector32? IMapViewState.GetLastSelection()
    {
        return _center;
    }

    void IMapViewState.SetLatitude(double step)
    {
        Advance(FractionOf(step));
    }

    void IMapViewState.SetLongitude(double fraction)
    {
        Advance(fraction);
    }

    Position IMapViewState.GetPosition()
    {
        Vector32 location = LocationAt(_travelled);
        return new Position(location, _lookRotation(LookDirection(location, _center)));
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

    /// <summary>
    /// Straight down when the camera stands on the centre.
    /// </summary>
    private static Direction3D LookDirection(Vector32 from, Vector32 to)
    {
        try {
            return GeometryHelper.DirectionBetween(from, to);
        }
        catch (Exception) {
            return -Direction3D.UnitZ();
        }
    }
}
