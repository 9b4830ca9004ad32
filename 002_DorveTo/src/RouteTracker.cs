/*
 * Moves a point along a path of positions by arc length and reports a location and rotation for
 * the current distance. The constructor builds cumulative distances, one curve per axis through
 * the ISeriesCombiner, and a distance-keyed rotation list. Advance, reached through SetLatitude
 * and SetLongitude, moves _distance, and GetPosition samples the curves and interpolates the
 * rotation at that distance. Looping can be switched later through SetAutoCenter.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Engine.Domain.Navigation;

internal sealed class RouteTracker : IMapViewState
{
    private readonly double _totalLength;

    /// <summary>
    /// Cumulative distance at the start of the final segment; Advance only clamps or wraps once a
    /// target passes it.
    /// </summary>
    private readonly double _lastSegmentStart;

    private readonly ICurveAdjuster _xCurve;

    private readonly ICurveAdjuster _yCurve;

    private readonly ICurveAdjuster _zCurve;

    private readonly IReadOnlyList<Tuple<double, Quaternion>> _rotations;

    private readonly Func<Quaternion, Quaternion, double, Quaternion> _interpolateRotation;

    /// <summary>
    /// Current arc length along the path; it stays 0 when startIndex matches no position.
    /// </summary>
    private double _distance;

    private bool _loop;

    public RouteTracker(ISeriesCombiner combiner, IReadOnlyList<Position> positions, bool loop, int startIndex, Func<Quaternion, Quaternion, double, Quaternion> interpolateRotation)
    {
        _loop = loop;
        _interpolateRotation = interpolateRotation;
        // A single position is doubled so there is at least one segment to build curves over.
        if (positions.Count == 1)
        {
            positions = new List<Position>
            {
                positions[0],
                positions[0]
            };
        }

        double length = 0.0;
        double[] distances = new double[positions.Count];
        double[] xs = new double[positions.Count];
        double[] ys = new double[positions.Count];
        double[] zs = new double[positions.Count];
        List<Tuple<double, Quaternion>> rotations = new List<Tuple<double, Quaternion>>();
        distances[0] = 0.0;
        xs[0] = positions[0].Location.X;
        ys[0] = positions[0].Location.Y;
        zs[0] = positions[0].Location.Z;
        Quaternion firstRotation = positions[0].Rotation;
        rotations.Add(new Tuple<double, Quaternion>(0.0, firstRotation));
        if (startIndex == 0)
        {
            _distance = 0.0;
        }

        for (int index = 1; index < positions.Count; index++)
        {
            if (index == positions.Count - 1)
            {
                _lastSegmentStart = length;
            }

            int previousIndex = index - 1;
            Position previous = positions[previousIndex];
            Position current = positions[index];
            double segment = GeometryHelper.Distance(previous.Location, current.Location);
            // Zero-length segments count as length 1, so cumulative distances strictly increase
            // and the rotation fraction never divides by zero.
            segment = ((segment == 0.0) ? 1.0 : segment);
            length += segment;
            distances[index] = length;
            xs[index] = current.Location.X;
            ys[index] = current.Location.Y;
            zs[index] = current.Location.Z;
            rotations.Add(new Tuple<double, Quaternion>(length, current.Rotation));
            if (index == startIndex)
            {
                _distance = length;
            }
        }

        _totalLength = length;
        _xCurve = combiner.Combine(distances, xs);
        _yCurve = combiner.Combine(distances, ys);
        _zCurve = combiner.Combine(distances, zs);
        _rotations = rotations;
    }

    Vector32? IMapViewState.GetLastSelection()
    {
        return null;
    }

    void IMapViewState.SetLatitude(double step)
    {
        Advance(step);
    }

    void IMapViewState.SetLongitude(double fraction)
    {
        // The argument is a fraction of the whole path: 0.25 on a path 200 long advances by 50.
        double step = fraction * _totalLength;
        Advance(step);
    }

    Position IMapViewState.GetPosition()
    {
        double x = _xCurve.ApplyCurve(_distance);
        double y = _yCurve.ApplyCurve(_distance);
        double z = _zCurve.ApplyCurve(_distance);
        Vector32 location = new Vector32(x, y, z);
        Quaternion rotation = Quaternion.Default2;
        // At the start the first rotation is used directly; elsewhere the first key whose distance
        // is at least _distance is blended with the key before it. For keys at 10 and 20 and
        // _distance 15, fraction = 1 - 5/10 = 0.5.
        if (_distance == 0.0)
        {
            rotation = _rotations[0].Item2;
        }
        else
        {
            int index = 1;
            while (index < _rotations.Count)
            {
                Tuple<double, Quaternion> next = _rotations[index];
                double nextDistance = next.Item1;
                if (_distance <= nextDistance)
                {
                    int previousIndex = index - 1;
                    Tuple<double, Quaternion> previous = _rotations[previousIndex];
                    double previousDistance = previous.Item1;
                    double fraction = 1.0 - (nextDistance - _distance) / (nextDistance - previousDistance);
                    rotation = _interpolateRotation(previous.Item2, next.Item2, fraction);
                    break;
                }

                index++;
            }
        }

        // Whatever the interpolation delegate returns is normalized before being placed in the
        // Position.
        Quaternion normalizedRotation = QuaternionMath.Normalize(rotation);
        return new Position(location, normalizedRotation);
    }

    void IMapViewState.SetAutoCenter(bool loop)
    {
        _loop = loop;
    }

    /// <summary>
    /// Moves freely up to the start of the final segment. Beyond it, without looping, the distance
    /// is clamped to the total length; with looping, a target past the end wraps by modulo, e.g.
    /// total 100, distance 90, step 25 gives 115 % 100 = 15.
    /// </summary>
    private void Advance(double step)
    {
        double target = _distance + step;
        if (target > _lastSegmentStart)
        {
            if (!_loop)
            {
                _distance = Math.Min(target, _totalLength);
                return;
            }

            if (target > _totalLength)
            {
                _distance = target % _totalLength;
                return;
            }

            _distance = target;
            return;
        }

        _distance = target;
    }
}
