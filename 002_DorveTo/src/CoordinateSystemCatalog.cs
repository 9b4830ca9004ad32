/*
 * Holds three lists of coordinate system records (horizontal, vertical and geocentric) and three
 * lists of name and integer pairs, one per kind. Every list is reached through a plain get/set
 * property with no checks. Because the class is marked Serializable, the whole catalog can be
 * written and read as one object graph.
 */
using System;
using System.Collections.Generic;

[Serializable]
internal sealed class CoordinateSystemCatalog
{
    /// <summary>
    /// None of the six fields is ever set here, so each stays null until a caller assigns it.
    /// Readers must check for null before iterating.
    /// </summary>
    private List<CoordinateSystemData> _horizontalCoordinateSystems;
    private List<CoordinateSystemInfo> _verticalCoordinateSystems;
    private List<GeocentricCoordinateSystemRecord> _geocentricCoordinateSystems;
    /// <summary>
    /// Nothing here ties a pair list to the record list of the same kind by position or count.
    /// Setters keep the caller's list reference, so later edits to that list show here.
    /// </summary>
    private List<Tuple<string, int>> _horizontalCoordinateSystemNameEpsgPairs;
    private List<Tuple<string, int>> _verticalCoordinateSystemNameEpsgPairs;
    private List<Tuple<string, int>> _geocentricCoordinateSystemNameEpsgPairs;

    public List<CoordinateSystemData> HorizontalCoordinateSystems
    {
        get { return _horizontalCoordinateSystems; }
        set { _horizontalCoordinateSystems = value; }
    }

    public List<CoordinateSystemInfo> VerticalCoordinateSystems
    {
        get { return _verticalCoordinateSystems; }
        set { _verticalCoordinateSystems = value; }
    }

    public List<GeocentricCoordinateSystemRecord> GeocentricCoordinateSystems
    {
        get { return _geocentricCoordinateSystems; }
        set { _geocentricCoordinateSystems = value; }
    }

    public List<Tuple<string, int>> HorizontalCoordinateSystemNameEpsgPairs
    {
        get { return _horizontalCoordinateSystemNameEpsgPairs; }
        set { _horizontalCoordinateSystemNameEpsgPairs = value; }
    }

    public List<Tuple<string, int>> VerticalCoordinateSystemNameEpsgPairs
    {
        get { return _verticalCoordinateSystemNameEpsgPairs; }
        set { _verticalCoordinateSystemNameEpsgPairs = value; }
    }

    public List<Tuple<string, int>> GeocentricCoordinateSystemNameEpsgPairs
    {
        get { return _geocentricCoordinateSystemNameEpsgPairs; }
        set { _geocentricCoordinateSystemNameEpsgPairs = value; }
    }
}
