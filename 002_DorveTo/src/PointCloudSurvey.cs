/*
 * Bundles one survey's points with its coordinate system, its overall envelope and per-class
 * counts and envelopes, and exposes each value through a read-only accessor.
 */
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;

/// <summary>
/// Immutable holder of zalveren; the constructor stores every reference as given without copying
/// or null checks.
/// </summary>
internal sealed class PointCloudSurvey
{
    private readonly string label;
    private readonly bool isTrimmed;
    private readonly HorizontalCoordinateSystem coordinateSystem;
    private readonly Envelope origin;
    /// <summary>
    /// Stored as passed in; it is neither derived from nor checked against the length of
    /// coordinates.
    /// </summary>
    private readonly long numberOfPoints;
    private readonly IReadOnlyList<double> coordinates;
    private readonly IReadOnlyList<string> tags;
    /// <summary>
    /// Both per-class maps use a byte class code as key: this one maps to a point count,
    /// originsByClass to that class's Envelope.
    /// </summary>
    private readonly IReadOnlyDictionary<byte, long> countsByClass;
    private readonly IReadOnlyDictionary<byte, Envelope> originsByClass;
    private readonly string sourceId;

    /// <summary>
    /// Parameter order differs from field order: isTrimmed comes last here, though it is declared
    /// second.
    /// </summary>
    public PointCloudSurvey(string label, HorizontalCoordinateSystem coordinateSystem, Envelope origin, long numberOfPoints, IReadOnlyList<double> coordinates, IReadOnlyList<string> tags, IReadOnlyDictionary<byte, long> countsByClass, IReadOnlyDictionary<byte, Envelope> originsByClass, string sourceId, bool isTrimmed)
    {
        this.label = label;
        this.coordinateSystem = coordinateSystem;
        this.origin = origin;
        this.numberOfPoints = numberOfPoints;
        this.coordinates = coordinates;
        this.tags = tags;
        this.countsByClass = countsByClass;
        this.originsByClass = originsByClass;
        this.sourceId = sourceId;
        this.isTrimmed = isTrimmed;
    }

    public string GetLabel() => label;
    public bool IsTrimmed() => isTrimmed;

    public HorizontalCoordinateSystem GetCoordinateSystem() => coordinateSystem;
    public Envelope GetOrigin() => origin;

    /// <summary>
    /// The point count is the only value exposed as a property; every other value has a Get method.
    /// </summary>
    public long NumberOfPoints
    {
        get => numberOfPoints;
    }
    /// <summary>
    /// Each getter returns the very instance passed to the constructor, so changes made through
    /// another reference to a collection show up here.
    /// </summary>
    public IReadOnlyList<double> GetCoordinates() => coordinates;
    public IReadOnlyList<string> GetTags() => tags;
    public IReadOnlyDictionary<byte, long> GetCountsByClass() => countsByClass;
    public IReadOnlyDictionary<byte, Envelope> GetOriginsByClass() => originsByClass;
    public string GetSourceId() => sourceId;
}
