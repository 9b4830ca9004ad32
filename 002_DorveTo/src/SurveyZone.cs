/*
 * Holds read-only data for one zone: a name, an active flag, a coordinate system, a label, a
 * threshold and buckets keyed by byte. Each bucket pairs a long count with an Envelope. Two
 * members derive values from the buckets on every call instead of caching them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.CoordinateSystem;

internal sealed class SurveyZone
{
    private readonly string name;
    private readonly bool isActive;
    private readonly HorizontalCoordinateSystem coordinateSystem;
    private readonly string label;
    private readonly IReadOnlyDictionary<byte, Tuple<long, Envelope>> buckets;
    private readonly double threshold;

    public SurveyZone(string name, IReadOnlyDictionary<byte, Tuple<long, Envelope>> meshIdToMesh, double precision, bool hasSpatialReference, HorizontalCoordinateSystem horizontalCoordinateSystem, string pointFileDescription)
    {
        this.name = name;
        // The dictionary is stored as given, so the derived values follow whatever the caller's
        // instance holds.
        buckets = meshIdToMesh;
        threshold = precision;
        isActive = hasSpatialReference;
        coordinateSystem = horizontalCoordinateSystem;
        label = pointFileDescription;
    }

    public string GetName() {
        return name;
    }

    /// <summary>
    /// Only buckets with a count above zero contribute, so the envelope of an empty bucket never
    /// widens the union.
    /// </summary>
    public Envelope GetPoints() => GeometryExtensions.UnionAll((from x in GetBuckets().Values
                                                                where x.Item1 > 0L
                                                                select x.Item2).ToArray());

    public long GetTotalCount()
    {
        // Returns 0 for an empty dictionary. Enumerable.Sum over long is checked arithmetic, so a
        // total beyond long.MaxValue throws OverflowException.
        return GetBuckets().Values.Sum((Tuple<long, Envelope> a) => a.Item1);
    }

    public bool GetIsActive() {
        return this.isActive;
    }

    public HorizontalCoordinateSystem GetCoordinateSystem() {
        return this.coordinateSystem;
    }

    public string GetLabel() {
        return label;
    }

    public IReadOnlyDictionary<byte, Tuple<long, Envelope>> GetBuckets() {
        return buckets;
    }

    public double GetThreshold() {
        return this.threshold;
    }
}
