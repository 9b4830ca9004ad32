using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Groups segments by their normalized direction so that only parallel segments are compared.
/// </summary>
internal sealed class SegmentIndex {
    readonly IDictionary<Vector2D, List<PointPair2>> _buckets;

    public SegmentIndex() {
        _buckets = new Dictionary<Vector2D, List<PointPair2>>();
    }

    public void Add3(IEnumerable<PointPair2> segments) {
        foreach (PointPair2 segment in segments)
            Add2(segment);
    }

    public void Add2(PointPair2 segment) {
        Vector2D key = GetKey(segment);
        if (_buckets.ContainsKey(key)) {
            _buckets[key].Add(segment);
            return;
        }
        _buckets.Add(key, new List<PointPair2>() { segment });
    }

    public List<PointPair2> FindIntersections(PointPair2 segment, bool firstOnly) {
        var result = new List<PointPair2>();
        Vector2D key = GetKey(segment);
        if (!_buckets.ContainsKey(key))
            return result;

        // A candidate counts only if both of its ends lie on the query segment's line within
        // tolerance.
        double tolerance = Precision.SmallTolerance;
        foreach (PointPair2 candidate in _buckets[key]) {
            Point2D start = GeometryExtensions3.ProjectPoint(segment, candidate.Start, false);
            if (GeometryHelper.PlanDistance(start, candidate.Start) > tolerance)
                continue;
            Point2D end = GeometryExtensions3.ProjectPoint(segment, candidate.End, false);
            if (GeometryHelper.PlanDistance(end, candidate.End) > tolerance)
                continue;

            double length = segment.Length();
            UnitVector2 direction = segment.Bearing();

            // Clamps a point to the query segment by its signed distance along the bearing, e.g.
            // with length 5, -2 maps to Start and 7 maps to End.
            Point2D Clip(Point2D point) {
                Vector2D offset = GeometryHelper.VectorBetween(segment.Start, point);
                double distance = offset.GetScaleZ();
                double along = VectorMath.Dot(direction, offset) < 0d ? -distance : distance;
                if (along <= 0d)
                    return segment.Start;
                if (along >= length)
                    return segment.End;
                return segment.Start + VectorMath.Scale(direction, along);
            }

            Point2D clippedStart = Clip(start);
            Point2D clippedEnd   = Clip(end);
            // Overlaps that shrink to a single point are dropped.
            if (clippedStart != clippedEnd) {
                result.Add(new PointPair2(clippedStart, clippedEnd));
                if (firstOnly)
                    return result;
            }
        }
        return result;
    }

    public bool HasIntersection(PointPair2 segment) {
        return FindIntersections(segment, true).Any();
    }

    /// <summary>
    /// The direction is normalized and rounded to four decimals so that nearly parallel segments
    /// share a key.
    /// </summary>
    static Vector2D GetKey(PointPair2 segment) {
        segment = GeometryExtensions3.NormalizeSegment(segment);
        UnitVector2 direction = GeometryHelper.Direction(segment.Start, segment.End);
        return new Vector2D(RoundComponent(direction.GetScaleX()), RoundComponent(direction.GetScaleY()));
    }

    static double RoundComponent(double value) {
        return Math.Round(value, 4);
    }
}
