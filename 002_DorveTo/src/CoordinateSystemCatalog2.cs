/*
 * Builds and serves a catalog of coordinate reference systems, keyed by EPSG code and by name. A
 * build-time static method reads the EPSG database through OSR and sorts each usable code into a
 * horizontal, vertical or geocentric list. It then adds three local ground systems, records the
 * names that map to exactly one code, and writes everything as an encoded JSON file. Refresh reads
 * that file back from an embedded resource and fills six lookup dictionaries, which the lookup,
 * WKT import and filtering methods read, so Refresh must run before them. The class also opens
 * transformation sessions between compound systems and fits a seven-parameter transformation
 * through the injected linear solver.
 */
using System; 
using System.Collections.Generic;
using System.IO; 
using System.Linq; 
using System.Runtime.InteropServices;
using Newtonsoft.Json; 
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;

internal sealed partial class CoordinateSystemCatalog2 : ICoordinateSystemService, IRefreshable2
{
    /// <summary>
    /// Used only by CreateSevenParameterTransformation to solve the stacked equation system built
    /// there.
    /// </summary>
    private readonly ILinearSolver _linearSolver;
    /// <summary>
    /// EPSG code to system. Refresh replaces each map as a whole rather than editing it. Each stays
    /// null until Refresh has run, so any lookup before then fails.
    /// </summary>
    private IReadOnlyDictionary<int, HorizontalCoordinateSystem> _horizontalCoordinateSystemMap;
    private IReadOnlyDictionary<int, VerticalCoordinateSystem> _verticalCoordinateSystemMap;
    private IReadOnlyDictionary<int, GeocentricCoordinateSystem> _geocentricCoordinateSystemMap;
    /// <summary>
    /// Holds only names that resolved to exactly one code when the file was built. A name shared by
    /// several codes is absent, so a name lookup for it returns null.
    /// </summary>
    private IReadOnlyDictionary<string, HorizontalCoordinateSystem> _horizontalCoordinateSystemByNameMap;
    private IReadOnlyDictionary<string, VerticalCoordinateSystem> _verticalCoordinateSystemByNameMap;
    private IReadOnlyDictionary<string, GeocentricCoordinateSystem> _geocentricCoordinateSystemByNameMap;
    public CoordinateSystemCatalog2(ILinearSolver linearSolver)
    {
        _linearSolver = linearSolver;
    }
    /// <summary>
    /// Produces the CoordinateSystems.dat file that Refresh later reads as an embedded resource. It
    /// does not touch the instance maps, so it can run without a Refresh.
    /// </summary>
    private static void GenerateBuiltInSerialization(string envBinPath)
    {
        // OSR reports the entry count through num, and the loop below indexes the list only up to
        // that count.
        OSGeo.OSR.CRSInfoList crsInfoList = OSGeo.OSR.Osr.GetCRSInfoListFromDatabase("EPSG", out int num);
        List<HorizontalCoordinateSystem> horizontalCoordinateSystems = new List<HorizontalCoordinateSystem>();
        List<VerticalCoordinateSystem> verticalCoordinateSystems = new List<VerticalCoordinateSystem>();
        List<GeocentricCoordinateSystem> geocentricCoordinateSystems = new List<GeocentricCoordinateSystem>();
        for (int i = 0; i < num; i++)
        {
            OSGeo.OSR.CRSInfo crsInfo = crsInfoList[i];
            // Codes that are not plain integers are skipped, because the catalog is keyed by int.
            if (int.TryParse(crsInfo.code, out int epsg))
            {
                TryAddSerializationObject(epsg, crsInfo.name, horizontalCoordinateSystems, verticalCoordinateSystems, geocentricCoordinateSystems);
            }
        }

        // The three local ground systems cover the whole earth. Their codes 99999, 99998 and 99997
        // are the keys that GetDefaultHorizontalSystemFor and the WKT fallback look up. Their WKT
        // strings must stay identical to the literals in ParseUnitSet.
        GeographicBBox world = GeographicBBox.FullEarthBbox;
        string useageDescription = string.Empty; // match what OSR returns so we don't confuse the user

        // These are appended after all EPSG entries with type Local. They therefore never enter
        // the name map below, which takes projected systems only, and are found through the WKT
        // fallback in ImportHorizontalCoordinateSystemWkt instead.
        horizontalCoordinateSystems.Add(new HorizontalCoordinateSystem(
            "PROJCS[\"Ground Local based on a metric unit.\"]", MeasurementSystem.Metric, 99999, HorizontalCoordinateSystemType.Local, "Local Ground Metric", world, useageDescription,
                CoordinateSystemAxisX.Easting, CoordinateSystemAxisY.Northing));
        horizontalCoordinateSystems.Add(new HorizontalCoordinateSystem(
            "PROJCS[\"FOOT_Ground Local based on an imperial foot (US) unit.\"]", MeasurementSystem.ImperialUS, 99998, HorizontalCoordinateSystemType.Local, "Local Ground Imperial (US)", world, useageDescription,
                CoordinateSystemAxisX.Easting, CoordinateSystemAxisY.Northing));
        horizontalCoordinateSystems.Add(new HorizontalCoordinateSystem(
            "PROJCS[\"Ground Local based on an imperial foot (International) unit.\"]", MeasurementSystem.ImperialIntl, 99997, HorizontalCoordinateSystemType.Local, "Local Ground Imperial (International)", world, useageDescription,
                CoordinateSystemAxisX.Easting, CoordinateSystemAxisY.Northing));

        // Flattens each system into a plain record. The usage area is stored as four degree values
        // in west, south, east, north order, and Refresh rebuilds the box in that same order.
        List<CoordinateSystemData> horizontalCoordinateSystemSerializations
            = horizontalCoordinateSystems.Select((id) => new CoordinateSystemData
            {
                Name = id.Name,
                Epsg = id.Epsg,
                MeasurementSystem = id.MeasurementSystem,
                Type = id.Type,
                UsageAreaDegreesWest = id.UsageArea.WestLongitude.ToDegrees(),
                UsageAreaDegreesSouth = id.UsageArea.SouthLatitude.ToDegrees(),
                UsageAreaDegreesEast = id.UsageArea.EastLongitude.ToDegrees(),
                UsageAreaDegreesNorth = id.UsageArea.NorthLatitude.ToDegrees(),
                UsageDescription = id.UsageDescription,
                Wkt = id.Wkt,
                AxisX = id.AxisX,
                AxisY = id.AxisY
            }).ToList();
        // Vertical records also carry the datum name, which the VerticalCoordinateSystem
        // constructor in Refresh takes as its second argument.
        List<CoordinateSystemInfo> verticalCoordinateSystemSerializations
            = verticalCoordinateSystems.Select(id => new CoordinateSystemInfo
            {
                Name = id.Name,
                VerticalDatumName = id.VerticalDatumName,
                Epsg = id.Epsg,
                MeasurementSystem = id.MeasurementSystem,
                UsageAreaDegreesWest = id.UsageArea.WestLongitude.ToDegrees(),
                UsageAreaDegreesSouth = id.UsageArea.SouthLatitude.ToDegrees(),
                UsageAreaDegreesEast = id.UsageArea.EastLongitude.ToDegrees(),
                UsageAreaDegreesNorth = id.UsageArea.NorthLatitude.ToDegrees(),
                UsageDescription = id.UsageDescription,
                Wkt = id.Wkt
            }).ToList();
        // Geocentric records keep no usage area, usage description or axes, so Refresh builds them
        // from name, code, units and WKT alone.
        List<GeocentricCoordinateSystemRecord> geocentricCoordinateSystemSerializations
            = geocentricCoordinateSystems.Select(id => new GeocentricCoordinateSystemRecord
            {
                Name = id.Name,
                Epsg = id.Epsg,
                MeasurementSystem = id.MeasurementSystem,
                Wkt = id.Wkt
            }).ToList();

        // Serialize horizontal duplicate test
        
        Dictionary<string, HorizontalCoordinateSystem> serializationNameLookupDictionary = new Dictionary<string, HorizontalCoordinateSystem>();
        // Remembers every name already seen twice, so a third or later code with that name is not
        // re-added as if unique. Example: codes A, B and C share name N. A is added, B removes A
        // and marks N, and C is skipped.
        HashSet<string> invalidNames = new HashSet<string>();
        foreach (HorizontalCoordinateSystem i in horizontalCoordinateSystems) {
            // Only projected systems take part. Geographic and local systems get no name entry, so
            // a by-name lookup never finds them.
            if (i.Type != HorizontalCoordinateSystemType.Projected)
            {
                continue;
            }
            // The name comes from a fresh OSR import rather than from crsInfo.name. That way the
            // stored key is the same text GetName yields when ImportHorizontalCoordinateSystemWkt
            // looks a system up by name.
            OSGeo.OSR.SpatialReference spatialReference = new OSGeo.OSR.SpatialReference(string.Empty);
            spatialReference.ImportFromEPSG(i.Epsg);
            string compoundName = spatialReference.GetName();
            if (invalidNames.Contains(compoundName))
            {
                continue;
            }
            if (!serializationNameLookupDictionary.ContainsKey(compoundName))
            {
                serializationNameLookupDictionary.Add(compoundName, i);
            }
            else
            {
                invalidNames.Add(compoundName);
                serializationNameLookupDictionary.Remove(compoundName);
            }
        }
        // Each surviving name becomes a (name, code) pair. Refresh resolves the code against the
        // code map, so every code here must also be in the serialized system list.
        List<Tuple<string, int>> horizontalCoordinateSystemNameEpsgPairs
            = serializationNameLookupDictionary.Select(kvp => new Tuple<string, int>(kvp.Key, kvp.Value.Epsg)).ToList();
        
        // Serialize vertical duplicate test
        Dictionary<string, VerticalCoordinateSystem> verticalSerializationNameLookupDictionary = new Dictionary<string, VerticalCoordinateSystem>();
        // The duplicate set is restarted for each category, so a name repeated in another category
        // does not count against this one.
        invalidNames = new HashSet<string>();
        foreach (VerticalCoordinateSystem i in verticalCoordinateSystems)
        {
            OSGeo.OSR.SpatialReference spatialReference = new OSGeo.OSR.SpatialReference(string.Empty);
            spatialReference.ImportFromEPSG(i.Epsg);
            string verticalName = spatialReference.GetName();
            if (invalidNames.Contains(verticalName))
            {
                continue;
            }
            if (!verticalSerializationNameLookupDictionary.ContainsKey(verticalName))
            {
                verticalSerializationNameLookupDictionary.Add(verticalName, i);
            }
            else
            {
                invalidNames.Add(verticalName);
                verticalSerializationNameLookupDictionary.Remove(verticalName);
            }
        }
        List<Tuple<string, int>> verticalCoordinateSystemNameEpsgPairs
            = verticalSerializationNameLookupDictionary.Select(kvp => new Tuple<string, int>(kvp.Key, kvp.Value.Epsg)).ToList();
        
        // Serialize geocentric duplicate test
        Dictionary<string, GeocentricCoordinateSystem> geocentricSerializationNameLookupDictionary = new Dictionary<string, GeocentricCoordinateSystem>();
        invalidNames = new HashSet<string>();
        foreach (GeocentricCoordinateSystem i in geocentricCoordinateSystems)
        {
            OSGeo.OSR.SpatialReference spatialReference = new OSGeo.OSR.SpatialReference(string.Empty);
            spatialReference.ImportFromEPSG(i.Epsg);
            string geocentricName = spatialReference.GetName();
            if (invalidNames.Contains(geocentricName))
            {
                continue;
            }
            if (!geocentricSerializationNameLookupDictionary.ContainsKey(geocentricName))
            {
                geocentricSerializationNameLookupDictionary.Add(geocentricName, i);
            }
            else
            {
                invalidNames.Add(geocentricName);
                geocentricSerializationNameLookupDictionary.Remove(geocentricName);
            }
        }
        List<Tuple<string, int>> geocentricCoordinateSystemNameEpsgPairs
            = geocentricSerializationNameLookupDictionary.Select(kvp => new Tuple<string, int>(kvp.Key, kvp.Value.Epsg)).ToList();

        // The six lists are written together. Refresh expects all six to be present when it reads
        // the file.
        CoordinateSystemCatalog serializeObject = new CoordinateSystemCatalog
        {
            HorizontalCoordinateSystems = horizontalCoordinateSystemSerializations,
            VerticalCoordinateSystems = verticalCoordinateSystemSerializations,
            GeocentricCoordinateSystems = geocentricCoordinateSystemSerializations,
            HorizontalCoordinateSystemNameEpsgPairs = horizontalCoordinateSystemNameEpsgPairs,
            VerticalCoordinateSystemNameEpsgPairs = verticalCoordinateSystemNameEpsgPairs,
            GeocentricCoordinateSystemNameEpsgPairs = geocentricCoordinateSystemNameEpsgPairs
        };
      
        JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
        // Refresh deserializes with the same TypeNameHandling setting. The two must stay matched
        // or type information written here will not be read back the same way.
        jsonSettings.TypeNameHandling = TypeNameHandling.Auto;
        
        // PayloadCodec.Encode wraps the JSON text, and Refresh reverses it with
        // PayloadCodec.Decode before deserializing.
        string fileStr = PayloadCodec.Encode(JsonConvert.SerializeObject(serializeObject, jsonSettings));
        
        // An existing file at this path is overwritten.
        File.WriteAllText(Path.Combine(envBinPath, "CoordinateSystems.dat"), fileStr);
    }
    
    /// <summary>
    /// Attempts to convert an EPSG code to a serialization object before adding it to the list.
    /// </summary>
    /// <param name="epsg">The epsg of the coordinate system.</param>
    /// <param name="name">The name of the coordinate system.</param>
    /// <param name="horizontalCoordinateSystems">The added horizontal coordinate system if defined.</param>
    /// <param name="verticalCoordinateSystems">The added vertical coordinate system if defined.</param>
    /// <param name="geocentricCoordinateSystems">The added geocentric coordinate system if defined.</param>
    private static void TryAddSerializationObject(
        int epsg,
        string name,
        List<HorizontalCoordinateSystem> horizontalCoordinateSystems,
        List<VerticalCoordinateSystem> verticalCoordinateSystems,
        List<GeocentricCoordinateSystem> geocentricCoordinateSystems)
    {
        string wkt = string.Empty;
        OSGeo.OSR.SpatialReference spatialReference = new OSGeo.OSR.SpatialReference(string.Empty);

        try
        {
            // Any exception from here on, such as a code OSR cannot import, is swallowed below, so
            // a failing code simply adds nothing to any list.
            spatialReference.ImportFromEPSG(epsg);
            wkt = CoordinateHelper.ExportWkt(spatialReference);
            // Compound systems are left out entirely. Callers build compound systems from a
            // horizontal part and a vertical part instead.
            if (spatialReference.IsCompound() == 1)
            {
                return;
            }
            OSGeo.OSR.AreaOfUse areaOfUse = spatialReference.GetAreaOfUse();
            // If any one bound equals -1000, the whole box becomes the full earth rather than a
            // partial box.
            GeographicBBox bbox = (areaOfUse.west_lon_degree == -1000d)
                || (areaOfUse.east_lon_degree == -1000d)
                || (areaOfUse.south_lat_degree == -1000d)
                || (areaOfUse.north_lat_degree == -1000d)
                    ? GeographicBBox.FullEarthBbox
                    : new GeographicBBox(
                        Angle.FromDegrees(areaOfUse.west_lon_degree),
                        Angle.FromDegrees(areaOfUse.south_lat_degree),
                        Angle.FromDegrees(areaOfUse.east_lon_degree),
                        Angle.FromDegrees(areaOfUse.north_lat_degree));
            // A vertical system is kept only if it has a unit, a datum, a first axis pointing up
            // and a recognised measurement system. Failing any of these drops it without notice.
            if (spatialReference.IsVertical() == 1)
            {
                string linearUnits = spatialReference.GetAttrValue("VERT_CS|UNIT", 0);
                if (linearUnits == null)
                {
                    return;
                }
                string verticalDatumName = spatialReference.GetAttrValue("VERT_DATUM", 0);
                if (verticalDatumName == null)
                {
                    return;
                }
                // Systems whose first axis is not Up, for example depth-down systems, are
                // excluded.
                if (spatialReference.GetAxisOrientation(null, 0) != OSGeo.OSR.AxisOrientation.OAO_Up)
                {
                    return;
                }
                // A null result means the unit name was not recognised, and the system is not
                // added.
                MeasurementSystem? measurementUnitType = CoordinateHelper.ParseMeasurementSystem(linearUnits);
                if (measurementUnitType.HasValue)
                {
                    verticalCoordinateSystems.Add(new VerticalCoordinateSystem(wkt, verticalDatumName, measurementUnitType.Value, epsg, name, bbox, areaOfUse.name));
                }
            }
            else if (spatialReference.IsGeocentric() == 1)
            {
                string linearUnits = spatialReference.GetAttrValue("GEOCCS|UNIT", 0);
                if (linearUnits == null)
                {
                    return;
                }
                MeasurementSystem? measurementUnitType = CoordinateHelper.ParseMeasurementSystem(linearUnits);
                if (measurementUnitType.HasValue)
                {
                    geocentricCoordinateSystems.Add(new GeocentricCoordinateSystem(wkt, measurementUnitType.Value, epsg, name));
                }
            }
            else
            {
                // Anything not vertical or geocentric goes down the horizontal path, where
                // GetHorizontalTuple decides whether it is usable.
                Tuple<MeasurementSystem?, HorizontalCoordinateSystemType, CoordinateSystemAxisX, CoordinateSystemAxisY> tuple
                    = GetHorizontalTuple(spatialReference);
                if (tuple == null)
                {
                    return;
                }
                // Item1 may be null, which is the case for geographic systems, whose measurement
                // system GetHorizontalTuple leaves unset.
                horizontalCoordinateSystems.Add(new HorizontalCoordinateSystem(wkt, tuple.Item1, epsg, tuple.Item2, name, bbox, areaOfUse.name, tuple.Item3, tuple.Item4));
            }
        }
        catch (Exception)
        {
            // most likely an invalid epsg, do nothing
        }
    }

    /// <summary>
    /// Returns the measurement system, the type and the axis directions, or null when the axes fail
    /// GetAxisPair, the system is compound, a local or projected system has no unit value, or it is
    /// none of local, projected or geographic.
    /// </summary>
    private static Tuple<MeasurementSystem?, HorizontalCoordinateSystemType, CoordinateSystemAxisX, CoordinateSystemAxisY> GetHorizontalTuple(OSGeo.OSR.SpatialReference spatialReference)
    {
        MeasurementSystem? measurementUnitType = null;
        string wkt = CoordinateHelper.ExportWkt(spatialReference);
        string name = CoordinateHelper.ExportWkt(spatialReference);

        spatialReference.GetAxisMappingStrategy();
        AxisOrientationPair axes = new AxisOrientationPair
        {
            FirstAxis = spatialReference.GetAxisOrientation(null, 0),
            SecondAxis = spatialReference.GetAxisOrientation(null, 1)
        };
        // Axes are checked before the type, so a system with a vertical or repeated axis is
        // rejected whatever its type.
        Tuple<CoordinateSystemAxisX, CoordinateSystemAxisY> axisPair = GetAxisPair(ref axes);
        if (axisPair == null)
        {
            return null;
        }

        if (spatialReference.IsCompound() == 1)
        {
            return null;
        }
        HorizontalCoordinateSystemType type;
        if (spatialReference.IsLocal() == 1)
        {
            // For local systems the first PROJCS PARAMETER value is read as the unit text, not a
            // UNIT node.
            string unit = spatialReference.GetAttrValue("PROJCS|PARAMETER", 0);
            if (unit == null)
            {
                return null;
            }
            measurementUnitType = CoordinateHelper.ParseMeasurementSystem(unit);
            type = HorizontalCoordinateSystemType.Local;
        }
        else if (spatialReference.IsProjected() == 1)
        {
            string unit = spatialReference.GetAttrValue("PROJCS|UNIT", 0);
            if (unit == null)
            {
                return null;
            }
            measurementUnitType = CoordinateHelper.ParseMeasurementSystem(unit);
            type = HorizontalCoordinateSystemType.Projected;
        }
        else if (spatialReference.IsGeographic() == 1)
        {
            // Geographic systems keep measurementUnitType at null, because no linear unit is read
            // for them.
            type = HorizontalCoordinateSystemType.Geographic;
        }
        else
        {
            CoordinateHelper.ExportWkt(spatialReference);
            return null;
        }

        return new Tuple<MeasurementSystem?, HorizontalCoordinateSystemType, CoordinateSystemAxisX, CoordinateSystemAxisY>(
            measurementUnitType, type, axisPair.Item1, axisPair.Item2);
    }


    #region Transformation Methods
    
    /// <summary>
    /// Each call creates a new transformer session. IsWithinTolerance disposes the ones it opens
    /// with using.
    /// </summary>
    IMeasurementSession ICoordinateSystemService.CreateTransformationBetween(CompoundCoordinateSystem from, CompoundCoordinateSystem to)
    {
        return GetCompoundCoordinateSystemTransform(from, to);
    }
    
    /// <summary>
    /// Checks a round trip. Each corner of sampleArea is converted to the destination and back, and
    /// must land within 0.5 of where it started. The destination bounds of the converted corners
    /// then fail only when both width and height exceed sizeLimit. Example: width 120, height 80,
    /// limit 100 returns true.
    /// </summary>
    bool ICoordinateSystemService.IsWithinTolerance(CompoundCoordinateSystem sourceCoordinateSystem, CompoundCoordinateSystem destinationCoordinateSystem, Rectangle2 sampleArea, double sizeLimit)
    {
        // Only the rectangle's corners are tested, not its interior or edges.
        Point2D[] samplePoints = GeometryExtensions.Corners(sampleArea).ToArray();
        List<Point2D> workingPoints = new List<Point2D>();
        using (IMeasurementSession transformToDestination = GetCompoundCoordinateSystemTransform(sourceCoordinateSystem, destinationCoordinateSystem))
        {
            if (!transformToDestination.IsAvailable())
            {
                // no transformation available -- not an error
                return false;
            }
            // The reverse session is opened only once the forward one is known to be available.
            using (IMeasurementSession transformToSource = GetCompoundCoordinateSystemTransform(destinationCoordinateSystem, sourceCoordinateSystem))
            {
                if (!transformToSource.IsAvailable())
                {
                    return false;
                }
                foreach (Point2D eachPoint in samplePoints)
                {
                    Point2D? destinationPoint = transformToDestination.TryConvert(eachPoint);
                    if (!destinationPoint.HasValue)
                    {
                        return false;
                    }
                    Point2D? testSourcePoint = transformToSource.TryConvert(destinationPoint.Value);
                    if (!testSourcePoint.HasValue)
                    {
                        return false;
                    }
                    // The 0.5 tolerance is measured in the source system's coordinates, because
                    // both points compared here are source points.
                    if (!GeometryHelper.AreNear(testSourcePoint.Value, eachPoint, 0.5))
                    {
                        return false;
                    }
                    // Only destination points are collected. Their bounds, not the source bounds,
                    // are compared with sizeLimit.
                    workingPoints.Add(destinationPoint.Value);
                }
            }
        }
        Rectangle2 bounds = GeometryExtensions.BoundsOf(workingPoints);
        // The size check fails only when both sides are too large. A region that is long in just
        // one direction still passes.
        if ((bounds.GetWidth() > sizeLimit) && (bounds.GetHeight() > sizeLimit))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Picks the text to resolve from the property bag: the zone name when locked, the location
    /// label for web mercator, otherwise the unit text. The result goes through WKT import, so it
    /// is null when the text is empty or matches no catalog entry.
    /// </summary>
    HorizontalCoordinateSystem ICoordinateSystemService.GetHorizontalSystem(IPropertyBag spatialReference)
    {
        string wkt;
        if (spatialReference.IsLocked())
        {
            wkt = CoordinateHelper.GetZoneName(spatialReference);
        }
        else if (spatialReference.IsWebMercator())
        {
            wkt = CoordinateHelper.GetLocationLabel(spatialReference);
        }
        else
        {
            wkt = spatialReference.GetUnitText();
        }
        return ImportHorizontalCoordinateSystemWkt(wkt);
    }
    
    /// <summary>
    /// Geographic systems and code 3857 are replaced by a system derived from the given coordinate.
    /// Any other system is returned unchanged, and null stays null.
    /// </summary>
    HorizontalCoordinateSystem ICoordinateSystemService.WithParameters(HorizontalCoordinateSystem horizontalCoordinateSystemDatabase, Point2D databaseCoordinate)
    {
        if (horizontalCoordinateSystemDatabase == default(HorizontalCoordinateSystem))
        {
            return default(HorizontalCoordinateSystem);
        }
        string wkt;
        if (horizontalCoordinateSystemDatabase.Type == HorizontalCoordinateSystemType.Geographic)
        {
            wkt = CoordinateHelper.GetZoneName(databaseCoordinate);
        }
        else if (horizontalCoordinateSystemDatabase.Epsg == 3857)
        {
            wkt = CoordinateHelper.GetLocationLabel(databaseCoordinate);
        }
        else
        {
            return horizontalCoordinateSystemDatabase;
        }
        return ImportHorizontalCoordinateSystemWkt(wkt);
    }
    
    /// <summary>
    /// Returns local and projected systems, other than code 3857 and the source itself, whose usage
    /// area overlaps the source's. A null source returns the whole unfiltered set.
    /// </summary>
    IEnumerable<HorizontalCoordinateSystem> ICoordinateSystemService.GetRelatedSystems(HorizontalCoordinateSystem sourceCoordinateSystem)
    {
        IEnumerable<HorizontalCoordinateSystem> systemsToTest = GetAllSystems();
        if (sourceCoordinateSystem != default(HorizontalCoordinateSystem))
        {
            GeographicBBox usageArea = sourceCoordinateSystem.UsageArea;
            systemsToTest = systemsToTest.Where(scs => (scs.Epsg != sourceCoordinateSystem.Epsg) && usageArea.Overlaps(scs.UsageArea));
        }
        return systemsToTest;
    }

    /// <summary>
    /// A deferred query over the values of the map current at this call. A later Refresh swaps in a
    /// new map and does not affect a sequence already returned.
    /// </summary>
    private IEnumerable<HorizontalCoordinateSystem> GetAllSystems()
    {
        return _horizontalCoordinateSystemMap.Values.Where(crs =>
            (crs.Type == HorizontalCoordinateSystemType.Local || crs.Type == HorizontalCoordinateSystemType.Projected)
            && crs.Epsg != 3857);
    }

    /// <summary>
    /// Removing Local leaves only projected systems other than 3857, sorted by Description,
    /// ignoring case.
    /// </summary>
    IEnumerable<HorizontalCoordinateSystem> ICoordinateSystemService.GetAllHorizontalSystems()
    {
        return GetAllSystems().Where(crs => crs.Type != HorizontalCoordinateSystemType.Local)
            .OrderBy(crs => crs.Description, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Converts the points into WGS 84 geographic coordinates with ellipsoidal height. Converted X
    /// is taken as longitude and Y as latitude. Example: converted points (10, 50) and (12, 51)
    /// give west 10, south 50, east 12, north 51.
    /// </summary>
    GeographicBBox ICoordinateSystemService.ComputeGeographicBounds(IReadOnlyList<Point2D> points, CompoundCoordinateSystem sourceCompoundCoordSys)
    {
        HorizontalCoordinateSystem wgs84 = ImportHorizontalCoordinateSystemEpsg(4326);
        using (IMeasurementSession csToLatLon = GetCompoundCoordinateSystemTransform(
            sourceCompoundCoordSys,
            CoordinateSystemFacade.WithEllipsoidalHeight(wgs84)))
        {
            // The box is the plain min and max of the converted values, so points on both sides of
            // the 180 degree meridian give a box spanning nearly the whole globe.
            Rectangle2 aa = GeometryExtensions.BoundsOf(csToLatLon.Convert(points));
            return new GeographicBBox(
                Angle.FromDegrees(aa.GetMinX()),
                Angle.FromDegrees(aa.GetMinY()),
                Angle.FromDegrees(aa.GetMaxX()),
                Angle.FromDegrees(aa.GetMaxY()));
        }
    }

    /// <summary>
    /// A null horizontal system returns every vertical system. Otherwise candidates must share its
    /// measurement system and must not have a global usage area. Candidates above 0.7 overlap with
    /// the true flag come first, then those above 0.7 with the false flag that are not already
    /// listed. Each group is sorted by overlap, highest first.
    /// </summary>
    List<VerticalCoordinateSystem> ICoordinateSystemService.GetVerticalSystemsFor(HorizontalCoordinateSystem sHorizontalCoordinateSystem)
    {
        List<VerticalCoordinateSystem> sVerticalCoordinateSystemList = _verticalCoordinateSystemMap.Values.ToList();
        if (sHorizontalCoordinateSystem != default(HorizontalCoordinateSystem))
        {
            // Reduce candidate systems based on measurement system first, by filtering out by unit.
            // This is a broad filter. Further steps can be made to filter more effectively.
            sVerticalCoordinateSystemList = sVerticalCoordinateSystemList.Where(x => x.MeasurementSystem == sHorizontalCoordinateSystem.MeasurementSystem && !x.UsageArea.IsGlobal()).ToList();

            GeographicBBox sourceSystemUsageArea = sHorizontalCoordinateSystem.UsageArea;
            // Each tuple pairs a candidate with its overlap as measured against the horizontal
            // system's usage area with the true flag. Candidates at 0.7 or below are dropped.
            List<Tuple<VerticalCoordinateSystem, double>> verticalCoordSysWithBboxOverlap
                = sVerticalCoordinateSystemList.Select(
                    testVerticalCoordSys => new Tuple<VerticalCoordinateSystem, double>(
                        testVerticalCoordSys, sourceSystemUsageArea.GetOverlapPercentage(testVerticalCoordSys.UsageArea, true))).Where(x => x.Item2 > 0.7).ToList();
            // Codes already in the first group, used to keep the second group from listing them
            // again.
            HashSet<int> overlappedEpsgHashSet = new HashSet<int>(
                verticalCoordSysWithBboxOverlap.Select(t => t.Item1.Epsg));

            // Next, find any systems that don't overlap and then exclude systems that overlap that we've already added.
            List<Tuple<VerticalCoordinateSystem, double>> verticalCoordSysWithOutBboxOverlap
                = sVerticalCoordinateSystemList.Select(
                    testVerticalCoordSys => new Tuple<VerticalCoordinateSystem, double>(
                        testVerticalCoordSys, sourceSystemUsageArea.GetOverlapPercentage(testVerticalCoordSys.UsageArea, false)))
                    .Where(x => x.Item2 > 0.7 && !overlappedEpsgHashSet.Contains(x.Item1.Epsg)).ToList();

            // Sort returns by overlap percentage; descending
            verticalCoordSysWithBboxOverlap.Sort(CompareByOverlap);
            // List.Sort is not stable, so candidates with equal overlap may come out in any order
            // within their group.
            verticalCoordSysWithOutBboxOverlap.Sort(CompareByOverlap);
            // The first group stays ahead of the second. Example: A at 0.9 and B at 0.8 in the
            // first group, C at 0.75 only in the second, gives A, B, C.
            verticalCoordSysWithBboxOverlap.AddRange(verticalCoordSysWithOutBboxOverlap);
            sVerticalCoordinateSystemList = verticalCoordSysWithBboxOverlap.Select(t => t.Item1).ToList();
        }
        return sVerticalCoordinateSystemList;
    }

    HorizontalCoordinateSystem ICoordinateSystemService.FindHorizontalSystem(string wkt)
    {
        return ImportHorizontalCoordinateSystemWkt(wkt);
    }

    VerticalCoordinateSystem ICoordinateSystemService.FindVerticalSystem(string wkt)
    {
        return ImportVerticalCoordinateSystemWkt(wkt);
    }

    HorizontalCoordinateSystem ICoordinateSystemService.LookupHorizontalSystem(int epsg)
    {
        return ImportHorizontalCoordinateSystemEpsg(epsg);
    }

    /// <summary>
    /// The EPSG code is tried first, and the WKT is used when there is no code or the catalog does
    /// not hold it.
    /// </summary>
    HorizontalCoordinateSystem ICoordinateSystemService.LookupHorizontalSystem(string wkt, int? epsg)
    {
        HorizontalCoordinateSystem horizontalCoordinateSystem = null;
        if (epsg.HasValue)
        {
            horizontalCoordinateSystem = ImportHorizontalCoordinateSystemEpsg(epsg.Value);
        }
        if (horizontalCoordinateSystem == default(HorizontalCoordinateSystem))
        {
            horizontalCoordinateSystem = ImportHorizontalCoordinateSystemWkt(wkt);
        }
        return horizontalCoordinateSystem;
    }

    VerticalCoordinateSystem ICoordinateSystemService.GetVerticalSystemById(int epsg)
    {
        return ImportVerticalCoordinateSystemEpsg(epsg);
    }

    /// <summary>
    /// The UTM WKT is resolved through the same import as any other WKT. The result is the catalog
    /// entry OSR identifies for it, or null.
    /// </summary>
    HorizontalCoordinateSystem ICoordinateSystemService.GetHorizontalSystemByCode(int zone, bool isNorth)
    {
        string wkt = CoordinateHelper.BuildUtmWkt(zone, isNorth);
        return ImportHorizontalCoordinateSystemWkt(wkt);
    }
    
    #endregion

    #region Epsg
    private HorizontalCoordinateSystem ImportHorizontalCoordinateSystemEpsg(int epsg)
    {
        // An unknown code returns null rather than throwing. GetDefaultHorizontalSystemFor uses the
        // indexer directly and does throw.
        return _horizontalCoordinateSystemMap.ContainsKey(epsg) ? _horizontalCoordinateSystemMap[epsg] : null;
    }
    /// <summary>
    /// Returns null for an unknown code rather than throwing.
    /// </summary>
    private VerticalCoordinateSystem ImportVerticalCoordinateSystemEpsg(int epsg)
    {
        return _verticalCoordinateSystemMap.TryGetValue(epsg, out VerticalCoordinateSystem value) ? value : null;
    }
    
    #endregion Epsg
    
    #region Name

    /// <summary>
    /// Only names that were unique among projected systems at build time can be found here.
    /// </summary>
    private HorizontalCoordinateSystem ImportHorizontalCoordinateSystemByName(string name)
    {
        return _horizontalCoordinateSystemByNameMap.TryGetValue(name, out HorizontalCoordinateSystem value) ? value : null;
    }
    
    private VerticalCoordinateSystem ImportVerticalCoordinateSystemByName(string name)
    {
        return _verticalCoordinateSystemByNameMap.TryGetValue(name, out VerticalCoordinateSystem value) ? value : null;
    }
    #endregion Name
    
    /// <summary>
    /// Lets OSR identify an EPSG authority first. An EPSG match is looked up by code, and yields
    /// null if that code is not in the catalog. Otherwise the name is tried, and then, for local
    /// systems only, the three ground systems by text in the name. Any exception is logged and
    /// turned into null.
    /// </summary>
    private HorizontalCoordinateSystem ImportHorizontalCoordinateSystemWkt(string wkt)
    {
        if (string.IsNullOrEmpty(wkt))
        {
            return default(HorizontalCoordinateSystem);
        }
        try
        {
            OSGeo.OSR.SpatialReference sr = new OSGeo.OSR.SpatialReference(wkt);
            sr.AutoIdentifyEPSG();

            // A missing authority name counts as empty, so it takes the non-EPSG branch.
            if (!(sr.GetAuthorityName(null) ?? string.Empty).Equals("EPSG"))
            {
                string wktName = sr.GetName();
                HorizontalCoordinateSystem gcsi = ImportHorizontalCoordinateSystemByName(wktName);
                if (gcsi != default(HorizontalCoordinateSystem))
                {
                    return gcsi;
                }

                if (sr.IsLocal() == 1)
                {
                    // Checked in order: metric, then foot (US), then foot (International). The
                    // built-in metric ground name contains "metric", and the US one contains "foot
                    // (US)".
                    if (StringExtensions2.ContainsText(wktName, "metric", StringComparison.OrdinalIgnoreCase))
                    {
                        return ImportHorizontalCoordinateSystemEpsg(99999);
                    }
                    if (StringExtensions2.ContainsText(wktName, "foot (US)", StringComparison.OrdinalIgnoreCase))
                    {
                        return ImportHorizontalCoordinateSystemEpsg(99998);
                    }
                    if (StringExtensions2.ContainsText(wktName, "foot (International)", StringComparison.OrdinalIgnoreCase))
                    {
                        return ImportHorizontalCoordinateSystemEpsg(99997);
                    }
                }
                // A non-EPSG system that is neither found by name nor matched as a local ground
                // system gives null.
                return null;
            }
            else
            {
                // A non-numeric authority code falls through to the final null.
                if (int.TryParse(sr.GetAuthorityCode(null) ?? string.Empty, out int epsgCode))
                {
                    return ImportHorizontalCoordinateSystemEpsg(epsgCode);
                }
            }
        }
        catch (Exception invalidWktException)
        {
            // The WKT text is included in the logged message, and the exception is not rethrown.
            ExceptionReporter.LogException(new Exception("Invalid wkt: " + wkt + " has been imported.", invalidWktException), false);
        }

        return null;
    }

    /// <summary>
    /// Works like the horizontal import but has no local ground fallback, so a non-EPSG system is
    /// found only by its unique name.
    /// </summary>
    private VerticalCoordinateSystem ImportVerticalCoordinateSystemWkt(string wkt)
    {
        if (string.IsNullOrEmpty(wkt))
        {
            return default(VerticalCoordinateSystem);
        }
        try
        {
            OSGeo.OSR.SpatialReference sr = new OSGeo.OSR.SpatialReference(wkt);
            sr.AutoIdentifyEPSG();

            if (!(sr.GetAuthorityName(null) ?? string.Empty).Equals("EPSG"))
            {
                string wktName = sr.GetName();
                VerticalCoordinateSystem gcsi = ImportVerticalCoordinateSystemByName(wktName);
                if (gcsi != default(VerticalCoordinateSystem))
                {
                    return gcsi;
                }
                return null;
            }
            else
            {
                if (int.TryParse(sr.GetAuthorityCode(null) ?? string.Empty, out int epsgCode))
                {
                    return ImportVerticalCoordinateSystemEpsg(epsgCode);
                }
            }
        }
        catch (Exception invalidWktException)
        {
            ExceptionReporter.LogException(new Exception("Invalid wkt: " + wkt + " has been imported.", invalidWktException), false);
        }

        return null;
    }
    
    /// <summary>
    /// Creates a new transformer for each call, with no caching.
    /// </summary>
    private IMeasurementSession GetCompoundCoordinateSystemTransform(CompoundCoordinateSystem from, CompoundCoordinateSystem to)
    {
        return new CoordinateSystemTransformer(from, to);
    }
    
    /// <summary>
    /// Converts the point passed as geographic84 from geodeticSourceCompoundCoordSys into WGS 84
    /// geographic coordinates with ellipsoidal height. It then turns that into earth-centred X, Y,
    /// Z and applies the seven-parameter transformation to the result.
    /// </summary>
    private Vector32 ConvertGeographic84ToGeodetic(Vector32 geographic84, CompoundCoordinateSystem geodeticSourceCompoundCoordSys, SevenParameterTransformation toGeodetic84)
    {
        // Code 4326 must be in the catalog. Otherwise the lookup returns null and is passed on to
        // WithEllipsoidalHeight.
        CompoundCoordinateSystem geodetic84CoordinateSystem = CoordinateSystemFacade.WithEllipsoidalHeight(ImportHorizontalCoordinateSystemEpsg(4326));
        Vector32 geocentricGeodetic = GetCompoundCoordinateSystemTransform(geodeticSourceCompoundCoordSys, geodetic84CoordinateSystem).Convert(geographic84);
        Vector32 geocentric84 = Geographic84ToGeodetic(geocentricGeodetic);

        return CoordinateSystemFacade.Apply(toGeodetic84, geocentric84);
    }

    HorizontalCoordinateSystem ICoordinateSystemService.GetDefaultHorizontalSystem()
    {
        return ImportHorizontalCoordinateSystemEpsg(4326);
    }

    /// <summary>
    /// Each measurement system maps to its local ground system. Any other enum value throws
    /// ArgumentOutOfRangeException, and a loaded file without these codes makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    HorizontalCoordinateSystem ICoordinateSystemService.GetDefaultHorizontalSystemFor(MeasurementSystem measurementSystem)
    {
        switch (measurementSystem)
        {
            case MeasurementSystem.Metric:
                return _horizontalCoordinateSystemMap[99999];
            case MeasurementSystem.ImperialUS:
                return _horizontalCoordinateSystemMap[99998];
            case MeasurementSystem.ImperialIntl:
                return _horizontalCoordinateSystemMap[99997];
            default:
                throw new ArgumentOutOfRangeException("measurementSystem", measurementSystem, null);
        }
    }

    /// <summary>
    /// The three ground-system WKT strings are matched by exact text before OSR sees them. Any
    /// other WKT is parsed by OSR and its linear unit name decides the unit set, with null when the
    /// name is not recognised.
    /// </summary>
    UnitSet? ICoordinateSystemService.ParseUnitSet(string wkt)
    {
        if (wkt == "PROJCS[\"Ground Local based on a metric unit.\"]")
        {
            return MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.Metric);
        }
        if (wkt == "PROJCS[\"Ground Local based on an imperial foot (International) unit.\"]")
        {
            return MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.ImperialIntl);
        }
        if (wkt == "PROJCS[\"FOOT_Ground Local based on an imperial foot (US) unit.\"]")
        {
            return MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.ImperialUS);
        }

        // Exceptions from parsing the WKT are not caught here.
        OSGeo.OSR.SpatialReference spatialReference = new OSGeo.OSR.SpatialReference(wkt);
        MeasurementSystem? geomSys = CoordinateHelper.ParseMeasurementSystem(spatialReference.GetLinearUnitsName());
        
        if (!geomSys.HasValue)
        {
            return null;
        }
        
        return MeasurementSystemFacade.GetDefaultUnitSet(geomSys.Value);
    }
    /// <summary>
    /// Decodes and deserializes the embedded file, then rebuilds each code map and name map in
    /// turn. A duplicate code keeps its first entry, and an entry whose constructor throws is
    /// skipped without notice.
    /// </summary>
    void IRefreshable2.Refresh()
    {
        string resourceFolder = "Resources";
        string fileStr = PayloadCodec.Decode(ResourceFacade.ReadLocalEmbeddedResourceAsString("CoordinateSystems.dat", resourceFolder));

        JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
        jsonSettings.TypeNameHandling = TypeNameHandling.Auto;
        // The fields are replaced one at a time, so an exception part way through leaves earlier
        // maps new and later ones as they were.
        CoordinateSystemCatalog coordJson = JsonConvert.DeserializeObject<CoordinateSystemCatalog>(fileStr, jsonSettings);

        Dictionary<int, HorizontalCoordinateSystem> horizontalCoordinateSystemMap = new Dictionary<int, HorizontalCoordinateSystem>();
        HorizontalCoordinateSystem horizontalCoordinateSystem;
        foreach (CoordinateSystemData idJson in coordJson.HorizontalCoordinateSystems)
        {
            try
            {
                if (!horizontalCoordinateSystemMap.ContainsKey(idJson.Epsg))
                {
                    horizontalCoordinateSystem = new HorizontalCoordinateSystem(idJson.Wkt, idJson.MeasurementSystem, idJson.Epsg, idJson.Type, idJson.Name, new GeographicBBox(Angle.FromDegrees(idJson.UsageAreaDegreesWest), Angle.FromDegrees(idJson.UsageAreaDegreesSouth), Angle.FromDegrees(idJson.UsageAreaDegreesEast), Angle.FromDegrees(idJson.UsageAreaDegreesNorth)), idJson.UsageDescription, idJson.AxisX, idJson.AxisY);
                    horizontalCoordinateSystemMap.Add(idJson.Epsg, horizontalCoordinateSystem);
                }
            }
            catch (Exception)
            {
            }
        }
        // The code map is assigned before the name map is built, because the name loop below reads
        // entries through this field.
        _horizontalCoordinateSystemMap = horizontalCoordinateSystemMap;
        
        Dictionary<string, HorizontalCoordinateSystem> horizontalCoordinateSystemByNameMap = new Dictionary<string, HorizontalCoordinateSystem>();
        foreach (Tuple<string, int> pair in coordJson.HorizontalCoordinateSystemNameEpsgPairs)
        {
            // A pair whose code was skipped above makes the indexer throw KeyNotFoundException,
            // and a repeated name makes Add throw.
            horizontalCoordinateSystemByNameMap.Add(pair.Item1, _horizontalCoordinateSystemMap[pair.Item2]);
        }

        _horizontalCoordinateSystemByNameMap = horizontalCoordinateSystemByNameMap;
            
        Dictionary<int, VerticalCoordinateSystem> verticalCoordinateSystemMap = new Dictionary<int, VerticalCoordinateSystem>();
        VerticalCoordinateSystem verticalCoordinateSystem;
        foreach (CoordinateSystemInfo vJson in coordJson.VerticalCoordinateSystems)
        {
            try
            {
                if (!verticalCoordinateSystemMap.ContainsKey(vJson.Epsg))
                {
                    verticalCoordinateSystem = new VerticalCoordinateSystem(vJson.Wkt, vJson.VerticalDatumName, vJson.MeasurementSystem, vJson.Epsg, vJson.Name, new GeographicBBox(Angle.FromDegrees(vJson.UsageAreaDegreesWest), Angle.FromDegrees(vJson.UsageAreaDegreesSouth), Angle.FromDegrees(vJson.UsageAreaDegreesEast), Angle.FromDegrees(vJson.UsageAreaDegreesNorth)), vJson.UsageDescription);
                    verticalCoordinateSystemMap.Add(vJson.Epsg, verticalCoordinateSystem);
                }
            }
            catch (Exception)
            {
            }
        }
        _verticalCoordinateSystemMap = verticalCoordinateSystemMap;
        
        Dictionary<string, VerticalCoordinateSystem> verticalCoordinateSystemByNameMap = new Dictionary<string, VerticalCoordinateSystem>();
        foreach (Tuple<string, int> pair in coordJson.VerticalCoordinateSystemNameEpsgPairs)
        {
            // Same rule as for horizontal names: every paired code must have survived the vertical
            // loop above.
            verticalCoordinateSystemByNameMap.Add(pair.Item1, _verticalCoordinateSystemMap[pair.Item2]);
        }

        _verticalCoordinateSystemByNameMap = verticalCoordinateSystemByNameMap;
        
        Dictionary<int, GeocentricCoordinateSystem> geocentricCoordinateSystemMap = new Dictionary<int, GeocentricCoordinateSystem>();
        GeocentricCoordinateSystem geocentricCoordinateSystem;
        foreach (GeocentricCoordinateSystemRecord gJson in coordJson.GeocentricCoordinateSystems)
        {
            try
            {
                if (!geocentricCoordinateSystemMap.ContainsKey(gJson.Epsg))
                {
                    geocentricCoordinateSystem = new GeocentricCoordinateSystem(gJson.Wkt, gJson.MeasurementSystem, gJson.Epsg, gJson.Name);
                    geocentricCoordinateSystemMap.Add(gJson.Epsg, geocentricCoordinateSystem);
                }
            }
            catch (Exception)
            {
            }
        }
        _geocentricCoordinateSystemMap = geocentricCoordinateSystemMap;
        
        Dictionary<string, GeocentricCoordinateSystem> geocentricCoordinateSystemByNameMap = new Dictionary<string, GeocentricCoordinateSystem>();
        foreach (Tuple<string, int> pair in coordJson.GeocentricCoordinateSystemNameEpsgPairs)
        {
            // Geocentric names are loaded here, though no method shown reads this map.
            geocentricCoordinateSystemByNameMap.Add(pair.Item1, _geocentricCoordinateSystemMap[pair.Item2]);
        }

        _geocentricCoordinateSystemByNameMap = geocentricCoordinateSystemByNameMap;
    }

    #region Matrix math

    /// <summary>
    /// Stacks three equations per pair. Item1 is converted to earth-centred X, Y, Z, and Item2 is
    /// used directly as the target. The seven unknowns are three shifts, one multiplier on the
    /// coordinate, and small rotations about X, Y and Z, taken as radians.
    /// </summary>
    SevenParameterTransformation ICoordinateSystemService.CreateSevenParameterTransformation(IReadOnlyList<Tuple<Vector32, Vector32>> geocentricMap)
    {
        // The matrix has 3n rows and 7 columns. With fewer than three pairs there are fewer rows
        // than unknowns.
        var b = new double[3 * geocentricMap.Count, 7];
        var t = new double[3 * geocentricMap.Count];
        for (int i = 0; i < geocentricMap.Count; i++)
        {
            Tuple<Vector32, Vector32> geocentricPair = geocentricMap[i];
            Vector32 geocentric = geocentricPair.Item1;
            Vector32 curCoord = geocentricPair.Item2;
            Vector32 coordinate = Geographic84ToGeodetic(geocentric);
            int matrixIndex = 3 * i;

            // X equation: x' = tx + k·X + ry·Z − rz·Y, so output[3] multiplies the coordinate
            // itself and is near 1 for a close match, not a small scale difference.
            SetMatrixRow(b, new double[] { 1, 0, 0, coordinate.X, 0, coordinate.Z, -coordinate.Y }, matrixIndex);
            t[matrixIndex] = curCoord.X;

            SetMatrixRow(b, new double[] { 0, 1, 0, coordinate.Y, -coordinate.Z, 0, coordinate.X }, matrixIndex + 1);
            t[matrixIndex + 1] = curCoord.Y;

            SetMatrixRow(b, new double[] { 0, 0, 1, coordinate.Z, coordinate.Y, -coordinate.X, 0 }, matrixIndex + 2);
            t[matrixIndex + 2] = curCoord.Z;
        }

        // The result indices follow the column order above: 0 to 2 are shifts, 3 is the
        // multiplier, and 4 to 6 are rotations about X, Y and Z.
        double[] output = _linearSolver.Solve(b, t);
        return new SevenParameterTransformation(output[0], output[1], output[2], output[3],
            Angle.FromRadians(output[4]), Angle.FromRadians(output[5]), Angle.FromRadians(output[6]));
    }

    /// <summary>
    /// Passes straight through to ConvertGeographic84ToGeodetic with the same arguments.
    /// </summary>
    Vector32 ICoordinateSystemService.TransformPoint(Vector32 geocentric, CompoundCoordinateSystem systemTypeEnum, SevenParameterTransformation sevenParameterTransformation)
    {
        return ConvertGeographic84ToGeodetic(geocentric, systemTypeEnum, sevenParameterTransformation);
    }
    
    /// <summary>
    /// A WGS 84 geographic point (longitude and latitude in degrees, ellipsoidal height in metres)
    /// as earth-centred X, Y, Z in metres, the frame the seven-parameter transformation works in.
    /// </summary>
    private static Vector32 Geographic84ToGeodetic(Vector32 geographic84)
    {
        const double semiMajorAxis = 6378137d;
        const double flattening = 1d / 298.257223563d;
        // Example: at latitude 0, longitude 0 and height 0, sinLatitude is 0, so the prime
        // vertical radius equals the semi-major axis and the result is (6378137, 0, 0).
        double eccentricitySquared = flattening * (2d - flattening);

        double longitude = geographic84.X * Math.PI / 180d;
        double latitude = geographic84.Y * Math.PI / 180d;
        double sinLatitude = Math.Sin(latitude);
        // This radius grows from the equator toward the poles, as the sine term increases.
        double primeVerticalRadius = semiMajorAxis / Math.Sqrt(1d - eccentricitySquared * sinLatitude * sinLatitude);

        double distanceFromAxis = (primeVerticalRadius + geographic84.Z) * Math.Cos(latitude);
        return new Vector32(
            distanceFromAxis * Math.Cos(longitude),
            distanceFromAxis * Math.Sin(longitude),
            (primeVerticalRadius * (1d - eccentricitySquared) + geographic84.Z) * sinLatitude);
    }

    #endregion Matrix math

    /// <summary>
    /// Rejects a pair that repeats one orientation or contains Up, Down or Other. Otherwise the
    /// defaults Easting and Northing flip to Westing or Southing when either axis points west or
    /// south. Axis order is not kept: North, East gives Easting, Northing just as East, North does.
    /// </summary>
    private static Tuple<CoordinateSystemAxisX, CoordinateSystemAxisY> GetAxisPair(ref AxisOrientationPair value)
    {
        if (value.FirstAxis == value.SecondAxis || value.FirstAxis == OSGeo.OSR.AxisOrientation.OAO_Down || value.FirstAxis == OSGeo.OSR.AxisOrientation.OAO_Up
            || value.FirstAxis == OSGeo.OSR.AxisOrientation.OAO_Other || value.SecondAxis == OSGeo.OSR.AxisOrientation.OAO_Down
            || value.SecondAxis == OSGeo.OSR.AxisOrientation.OAO_Up || value.SecondAxis == OSGeo.OSR.AxisOrientation.OAO_Other)
        {
            return null;
        }
        CoordinateSystemAxisX axisX = CoordinateSystemAxisX.Easting;
        if ((value.FirstAxis == OSGeo.OSR.AxisOrientation.OAO_West) || (value.SecondAxis == OSGeo.OSR.AxisOrientation.OAO_West))
        {
            axisX = CoordinateSystemAxisX.Westing;
        }

        CoordinateSystemAxisY axisY = CoordinateSystemAxisY.Northing;
        if ((value.FirstAxis == OSGeo.OSR.AxisOrientation.OAO_South) || (value.SecondAxis == OSGeo.OSR.AxisOrientation.OAO_South))
        {
            axisY = CoordinateSystemAxisY.Southing;
        }
        return new Tuple<CoordinateSystemAxisX, CoordinateSystemAxisY>(axisX, axisY);
    }

    /// <summary>
    /// Sorts by overlap from highest to lowest. Equal overlaps compare as 0.
    /// </summary>
    internal static int CompareByOverlap(Tuple<VerticalCoordinateSystem, double> x, Tuple<VerticalCoordinateSystem, double> y)
    {
        
        if (x.Item2 > y.Item2)
        {
            return -1;
        }

        if (x.Item2 < y.Item2)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Copies row.Length values into the given row. A row longer than the matrix width throws
    /// IndexOutOfRangeException.
    /// </summary>
    internal static void SetMatrixRow(double[,] matrix, double[] row, int rowIndex)
    {
        for (int i = 0; i < row.Length; i++)
        {
            matrix[rowIndex, i] = row[i];
        }
    }
    
    /// <summary>
    /// Carries the first and second axis orientations read from OSR into GetAxisPair.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct AxisOrientationPair
    {
        public OSGeo.OSR.AxisOrientation FirstAxis;
        public OSGeo.OSR.AxisOrientation SecondAxis;
    }
}
