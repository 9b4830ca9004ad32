using System;
using DorveTo.Core.Common.Domain.MeasurementSystem;

/// <summary>
/// The stored form of a vertical coordinate system in the coordinate system catalog file.
/// </summary>
[Serializable]
internal sealed class CoordinateSystemInfo
{
    public string Name { get; set; }

    public string VerticalDatumName { get; set; }

    public int Epsg { get; set; }

    public MeasurementSystem MeasurementSystem { get; set; }

    public double UsageAreaDegreesWest { get; set; }

    public double UsageAreaDegreesNorth { get; set; }

    public double UsageAreaDegreesEast { get; set; }

    public double UsageAreaDegreesSouth { get; set; }

    public string UsageDescription { get; set; }

    public string Wkt { get; set; }
}
