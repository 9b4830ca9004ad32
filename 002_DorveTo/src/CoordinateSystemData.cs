/*
 * Holds, as a serializable property bag with no logic, the description of a horizontal coordinate
 * system: name, optional measurement system, Wkt text, Epsg code, type, usage area in degrees,
 * usage description and both axes.
 */
using System;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;

#region serializable (coordinate system)
[Serializable]
internal sealed class CoordinateSystemData
{
    public string Name { get; set; }

    public MeasurementSystem? MeasurementSystem { get; set; }

    public string Wkt { get; set; }

    public int Epsg { get; set; }

    public HorizontalCoordinateSystemType Type { get; set; }

    /// <summary>
    /// Together the four UsageAreaDegrees values bound the usage area on its west, north, east and
    /// south sides.
    /// </summary>
    public double UsageAreaDegreesWest { get; set; }

    public double UsageAreaDegreesNorth { get; set; }

    public double UsageAreaDegreesEast { get; set; }

    public double UsageAreaDegreesSouth { get; set; }

    public string UsageDescription { get; set; }

    public CoordinateSystemAxisX AxisX { get; set; }

    public CoordinateSystemAxisY AxisY { get; set; }
}
#endregion
