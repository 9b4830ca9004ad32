/*
 * Reads vector features from files opened through GDAL/OGR and turns each one into drawable items
 * for import. Callers first open a DataSource with one of the three open methods, which check the
 * file extension and report failure through a ValidationMessage rather than an exception, then
 * pass that DataSource to ReadLayers. ReadLayers resolves each layer's coordinate system through
 * the supplied callback and sends every feature's geometry, by type, to builders that copy
 * vertices. The builders take an id, a number and a layer name from attribute fields, and a colour
 * and size from the OGR style string. Multi-part and collection geometries are split recursively,
 * so each part becomes its own item sharing the parent feature's attributes.
 */
using OSGeo.OGR;
using OSGeo.OSR;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Csv;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Biz;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Holds no state, and every method is static, so each call works only on the OGR objects passed
/// in.
/// </summary>
internal static class OgrFeatureReader
{
    /// <summary>
    /// Accepts one of two extensions and returns an open DataSource, or null with fileValidation
    /// set. On success fileValidation stays null, so callers can test either the return value or
    /// the message.
    /// </summary>
    public static DataSource OpenDataSourceWithDriver(string path, out ValidationMessage fileValidation)
    {
        fileValidation = null;
        // Path.GetExtension gives null only for a null path, and an empty string for a path
        // without an extension; the empty case fails the comparison below and yields the extension
        // message.
        string ext = System.IO.Path.GetExtension(path)?.ToLower();
        if (ext == null || (!ext.Equals(StringResolver.ResolveString(-1973044357)) && !ext.Equals(StringResolver.ResolveString(-1973044466))))
        {
            fileValidation = new ValidationMessage(StringResolver.ResolveString(-1973044459), ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, string.Empty);
            return null;
        }

        try
        {
            string datasourcePath = null;
            DataSource result = null;

            // The first accepted extension is opened through an explicitly named driver, with a
            // prefix added to the path, so OGR does not pick the driver itself; the other
            // extension goes through Ogr.Open, which probes the registered drivers.
            if (ext.Equals(StringResolver.ResolveString(-1973044357)))
            {
                Driver drv = Ogr.GetDriverByName(StringResolver.ResolveString(-1973044436));
                datasourcePath = StringResolver.ResolveString(-1973044430) + path;

                // The second argument 0 opens the source read-only.
                result = drv.Open(datasourcePath, 0);
            }
            else
            {
                result = Ogr.Open(path, 0);
            }

            // A null result is turned into an exception so that it ends in the same catch as a
            // driver failure, giving one validation message for both cases.
            if (result == null)
            {
                throw new Exception(StringResolver.ResolveString(-1973044423));
            }

            return result;
        }
        catch (Exception e)
        {
            // The key here differs from the one used for a rejected extension, so callers can tell
            // a wrong extension from a file that failed to open.
            fileValidation = new ValidationMessage(StringResolver.ResolveString(-1973044920), ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, string.Empty);
            return null;
        }
    }

    /// <summary>
    /// Maps a style width to one of four buckets with inclusive upper bounds. For example, 0.25
    /// gives Normal, 0.3 gives Thick, and anything above 0.5, however large, gives ExtraThick. Zero
    /// and negative widths fall into Fine.
    /// </summary>
    public static LineThickness LineThicknessFromWidth(double width)
    {
        if (width <= 0.125) { return LineThickness.Fine; }
        if (width <= 0.25) { return LineThickness.Normal; }
        if (width <= 0.5) { return LineThickness.Thick; }
        return LineThickness.ExtraThick;
    }

    /// <summary>
    /// Uses the same thresholds as LineThicknessFromWidth, so a diameter of 0.125 gives Small and
    /// 0.6 gives VeryLarge.
    /// </summary>
    public static PointSymbolSize PointSymbolSizeFromWidth(double diameter)
    {
        if (diameter <= 0.125) { return PointSymbolSize.Small; }
        if (diameter <= 0.25) { return PointSymbolSize.Normal; }
        if (diameter <= 0.5) { return PointSymbolSize.Large; }
        return PointSymbolSize.VeryLarge;
    }

    /// <summary>
    /// Same contract as OpenDataSourceWithDriver, but for a single extension that is always opened
    /// read-only through Ogr.Open.
    /// </summary>
    public static DataSource TryOpenDataSource(string path, out ValidationMessage fileValidation)
    {
        fileValidation = null;
        string ext = System.IO.Path.GetExtension(path);
        if (ext == null || !ext.ToLower().Equals(StringResolver.ResolveString(-1973043981)))
        {
            fileValidation = new ValidationMessage(StringResolver.ResolveString(-1973044459), ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, string.Empty);
            return null;
        }

        try
        {
            DataSource result = Ogr.Open(path, 0);

            if (result == null)
            {
                throw new Exception(StringResolver.ResolveString(-1973044090));
            }

            return result;
        }
        catch (Exception e)
        {
            fileValidation = new ValidationMessage(StringResolver.ResolveString(-1973044920), ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, string.Empty);
            return null;
        }
    }

    /// <summary>
    /// Mirrors TryOpenDataSource for a different single extension; only the accepted extension and
    /// the exception text differ.
    /// </summary>
    public static DataSource TryOpenAlternateDataSource(string path, out ValidationMessage fileValidation)
    {
        fileValidation = null;
        string ext = System.IO.Path.GetExtension(path);
        if (ext == null || !ext.ToLower().Equals(StringResolver.ResolveString(-1973044038)))
        {
            fileValidation = new ValidationMessage(StringResolver.ResolveString(-1973044459), ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, string.Empty);
            return null;
        }

        try
        {
            DataSource result = Ogr.Open(path, 0);

            if (result == null)
            {
                throw new Exception(StringResolver.ResolveString(-1973044159));
            }

            return result;
        }
        catch (Exception e)
        {
            fileValidation = new ValidationMessage(StringResolver.ResolveString(-1973044920), ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, string.Empty);
            return null;
        }
    }

    /// <summary>
    /// Collects the items of every layer, in index order, into one list. The callback receives the
    /// layer's WKT (empty when there is none) and an EPSG code (null when there is none). It may
    /// return null, in which case the layer's items are created with a null coordinate system.
    /// </summary>
    public static ImportResult ReadLayers(DataSource dataSource, Func<string, int?, HorizontalCoordinateSystem> crsRetriever)
    {
        List<DrawableItem> allFeatures = new List<DrawableItem>();
        // Shared across all layers, so at most one read failure is logged per call even if several
        // layers fail.
        var dumpWriteErrorLogged = false;

        for (int i = 0; i < dataSource.GetLayerCount(); ++i)
        {
            Layer layer = dataSource.GetLayerByIndex(i);
            // Rewinds the layer so reading starts at its first feature even if the DataSource was
            // read before.
            layer.ResetReading();

            GetCrs(layer, out string wkt, out int? epsgCode);
            var horizontalCoordinateSystem = crsRetriever(wkt, epsgCode);
            // Wraps the horizontal system with an ellipsoidal height so 3D vertices have a
            // vertical reference; every item of the layer shares this one instance.
            var compoundCoordinateSystem = horizontalCoordinateSystem == null ? null : CoordinateSystemFacade.WithEllipsoidalHeight(horizontalCoordinateSystem);

            Feature feature = layer.GetNextFeature();
            using (ILogger3.Start(StringResolver.ResolveString(-1973044101)))
            {
                while (feature != null)
                {
                    Geometry geometry = feature.GetGeometryRef();
                    // Geometry extraction sits outside the try, so an exception from the builders
                    // leaves ReadLayers entirely.
                    GetAllFeatures(layer, compoundCoordinateSystem, feature, geometry, allFeatures);

                    // Only advancing to the next feature is guarded. If the read throws, the rest
                    // of the layer is skipped.
                    try
                    {
                        feature = layer.GetNextFeature();
                    }
                    catch (Exception e)
                    {
                        if (!dumpWriteErrorLogged)
                        {
                            ExceptionReporter.LogException(e, false);
                            dumpWriteErrorLogged = true;
                        }

                        feature = null;
                    }
                }
            }
        }

        // The second ImportResult argument is always null here.
        return new ImportResult(allFeatures, null);
    }

    /// <summary>
    /// Appends zero or more items for one geometry to allFeatures. The geometry may be the
    /// feature's own or a member of a collection, while attribute and style values always come from
    /// the feature.
    /// </summary>
    private static void GetAllFeatures(Layer layer, CompoundCoordinateSystem compoundCoordinateSystem, 
        Feature feature, Geometry geometry, List<DrawableItem> allFeatures)
    {
        if (geometry == null)
        {
            return;
        }

        // 2D and M variants build flat items, and 25D and ZM variants build items with Z; M values
        // are never read.
        switch (geometry.GetGeometryType())
        {
            case wkbGeometryType.wkbPoint:
            case wkbGeometryType.wkbPointM:
                allFeatures.Add(GetPointFeature(layer, compoundCoordinateSystem, feature, geometry));
                break;
            case wkbGeometryType.wkbPoint25D:
            case wkbGeometryType.wkbPointZM:
                allFeatures.Add(GetPoint3DFeature(layer, compoundCoordinateSystem, feature, geometry));
                break;
            case wkbGeometryType.wkbLineString:
            case wkbGeometryType.wkbLineStringM:
                // A ring (closed line) becomes a PolygonShape whose vertex list gets its first
                // point appended again; an open line becomes a PolygonShape with its vertices as
                // stored.
                if (geometry.IsRing())
                {
                    var closedPolygon = GetPolyLineString(layer, compoundCoordinateSystem, feature, geometry);
                    if (closedPolygon != null)
                    {
                        allFeatures.Add(closedPolygon);
                    }
                }
                else
                {
                    var polygon = GetPolygon(layer, compoundCoordinateSystem, feature, geometry);
                    if (polygon != null)
                    {
                        allFeatures.Add(polygon);
                    }
                }
                break;
            case wkbGeometryType.wkbLineString25D:
            case wkbGeometryType.wkbLineStringZM:
                // For 3D lines, a ring becomes a Polyline3DFeature with its first vertex repeated
                // at the end, and an open line keeps its vertices unchanged.
                if (geometry.IsRing())
                {
                    var boundary = GetBoundary(layer, compoundCoordinateSystem, feature, geometry);
                    if (boundary != null)
                    {
                        allFeatures.Add(boundary);
                    }
                }
                else
                {
                    var lineString = GetLineString(layer, compoundCoordinateSystem, feature, geometry);
                    if (lineString != null)
                    {
                        allFeatures.Add(lineString);
                    }
                }
                break;
            case wkbGeometryType.wkbPolygon:
            case wkbGeometryType.wkbPolygonM:
                // Each ring of the polygon, outer and inner, becomes a separate PolygonShape;
                // holes are not linked to their outer ring.
                List<PolygonShape> polygons = GetMultiPolygons(layer, compoundCoordinateSystem, feature, geometry);
                allFeatures.AddRange(polygons);
                break;
            case wkbGeometryType.wkbPolygon25D:
            case wkbGeometryType.wkbPolygonZM:
                // Each ring of a 3D polygon becomes its own closed Polyline3DFeature rather than a
                // filled shape.
                List<Polyline3DFeature> mLineStrings = GetMultiLines(layer, compoundCoordinateSystem, feature, geometry);
                allFeatures.AddRange(mLineStrings);
                break;
            case wkbGeometryType.wkbMultiPoint:
            case wkbGeometryType.wkbMultiPoint25D:
            case wkbGeometryType.wkbMultiPointM:
            case wkbGeometryType.wkbMultiPointZM:
            case wkbGeometryType.wkbMultiLineString:
            case wkbGeometryType.wkbMultiLineString25D:
            case wkbGeometryType.wkbMultiLineStringM:
            case wkbGeometryType.wkbMultiLineStringZM:
            case wkbGeometryType.wkbMultiPolygon:
            case wkbGeometryType.wkbMultiPolygon25D:
            case wkbGeometryType.wkbMultiPolygonM:
            case wkbGeometryType.wkbMultiPolygonZM:
            case wkbGeometryType.wkbGeometryCollection:
            case wkbGeometryType.wkbGeometryCollection25D:
            case wkbGeometryType.wkbGeometryCollectionM:
            case wkbGeometryType.wkbGeometryCollectionZM:
            case wkbGeometryType.wkbPolyhedralSurface:
            case wkbGeometryType.wkbPolyhedralSurfaceZ:
            case wkbGeometryType.wkbPolyhedralSurfaceM:
            case wkbGeometryType.wkbPolyhedralSurfaceZM:
                // Recurses into every member, so nested collections are flattened to any depth and
                // each member is dispatched by its own type.
                AddGeometryCollectionFeatures(layer, compoundCoordinateSystem, feature, geometry, allFeatures);
                break;
            default:
                // Geometry types not listed above add nothing and raise no error.
                return;
        }
    }

    /// <summary>
    /// Returns the index of the first field, in layer order, whose trimmed name matches any entry
    /// of col ignoring case, or null when none matches. If two fields both match, the one defined
    /// earlier wins, whatever the order of the labels in col.
    /// </summary>
    private static int? GetIndexOf(FeatureDefn layerDefinition, IEnumerable<string> col)
    {
        return Enumerable.Range(0, layerDefinition.GetFieldCount())
            .Select(i => new Tuple<string, int>(layerDefinition.GetFieldDefn(i).GetName().Trim(), i))
            .ToList()
            .FirstOrDefault(a => col.Contains(a.Item1, StringComparer.OrdinalIgnoreCase))
            ?.Item2;
    }

    /// <summary>
    /// Builds a 2D point from the first coordinate, dropping any Z. Size comes from the style width
    /// through PointSymbolSizeFromWidth.
    /// </summary>
    private static PointItem GetPointFeature(Layer layer, CompoundCoordinateSystem compoundCoordinateSystem, Feature feature, Geometry geometry)
    {
        return new PointItem(
            GetIdField(layer, feature),
            GetNumber(layer, feature),
            GetLayerField(layer, feature),
            compoundCoordinateSystem,
            GetColor(feature),
            GetFeatureSize(feature),
            GetPoint(geometry));
    }

    /// <summary>
    /// Same as GetPointFeature, but keeps the Z value of the first coordinate.
    /// </summary>
    private static PointFeature GetPoint3DFeature(Layer layer, CompoundCoordinateSystem compoundCoordinateSystem, Feature feature, Geometry geometry)
    {
        return new PointFeature(
            GetIdField(layer, feature),
            GetNumber(layer, feature),
            GetLayerField(layer, feature),
            compoundCoordinateSystem,
            GetColor(feature),
            GetFeatureSize(feature),
            GetPoint3D(geometry));
    }

    /// <summary>
    /// Returns null for a line without vertices so the caller can skip it.
    /// </summary>
    private static Polyline3DFeature GetLineString(Layer layer, CompoundCoordinateSystem compoundCoordinateSystem, Feature feature, Geometry geometry)
    {
        var vertices = GetBoundaryVertices(geometry);

        if (vertices.Count > 0)
        {
            return new Polyline3DFeature(
                GetIdField(layer, feature),
                GetNumber(layer, feature),
                GetLayerField(layer, feature),
                compoundCoordinateSystem,
                GetColor(feature),
                GetLineThickness(feature),
                vertices);
        }

        return null;
    }

    /// <summary>
    /// Closes the vertex list by repeating the first vertex; a geometry with no points gives null.
    /// </summary>
    private static Polyline3DFeature GetBoundary(Layer layer, CompoundCoordinateSystem compoundCoordinateSystem, Feature feature, Geometry geometry)
    {
        var vertices = GetPolyFoBoundariesLineString(geometry);

        if (vertices.Count > 0)
        {
            return new Polyline3DFeature(
                GetIdField(layer, feature),
                GetNumber(layer, feature),
                GetLayerField(layer, feature),
                compoundCoordinateSystem,
                GetColor(feature),
                GetLineThickness(feature),
                vertices);
        }

        return null;
    }

    /// <summary>
    /// Uses the vertices unchanged, without closing them.
    /// </summary>
    private static PolygonShape GetPolygon(Layer layer, CompoundCoordinateSystem compoundCoordinateSystem, Feature feature, Geometry geometry)
    {
        var vertices = GetPolyLineString(geometry);

        if (vertices.Count > 0)
        {
            return new PolygonShape(
                GetIdField(layer, feature),
                GetNumber(layer, feature),
                GetLayerField(layer, feature),
                compoundCoordinateSystem,
                GetColor(feature),
                GetLineThickness(feature),
                vertices);
        }

        return null;
    }

    /// <summary>
    /// This overload takes the feature context and closes the ring by appending the first point,
    /// unlike the single-argument GetPolyLineString further down, which it does not call.
    /// </summary>
    private static PolygonShape GetPolyLineString(Layer layer, CompoundCoordinateSystem compoundCoordinateSystem, Feature feature, Geometry geometry)
    {
        var vertices = GetPoitsForPolygon(geometry);

        if (vertices.Count > 0)
        {
            return new PolygonShape(
                GetIdField(layer, feature),
                GetNumber(layer, feature),
                GetLayerField(layer, feature),
                compoundCoordinateSystem,
                GetColor(feature),
                GetLineThickness(feature),
                vertices);
        }

        return null;
    }

    /// <summary>
    /// Returns one entry per sub-geometry, in the polygon's ring order.
    /// </summary>
    private static List<PolygonShape> GetMultiPolygons(Layer layer, CompoundCoordinateSystem compundCoordinateSystem, Feature feature, Geometry geometry)
    {
        var result = new List<PolygonShape>();

        for (int i = 0; i < geometry.GetGeometryCount(); i++)
        {
            Geometry geom = geometry.GetGeometryRef(i);
            var polygon = GetPolyLineString(layer, compundCoordinateSystem, feature, geom);
            result.Add(polygon);
        }

        return result;
    }

    private static List<Polyline3DFeature> GetMultiLines(Layer layer, CompoundCoordinateSystem compundCoordinateSystem, Feature feature, Geometry geometry)
    {
        var result = new List<Polyline3DFeature>();

        for (int i = 0; i < geometry.GetGeometryCount(); i++)
        {
            Geometry geom = geometry.GetGeometryRef(i);
            var lineString = GetBoundary(layer, compundCoordinateSystem, feature, geom);
            result.Add(lineString);
        }

        return result;
    }

    /// <summary>
    /// The field lookup runs again for every feature, since only the layer definition is available
    /// here. A layer with no matching field gives an empty id.
    /// </summary>
    private static string GetIdField(Layer layer, Feature feature)
    {
        GetIdFieldIndex(layer.GetLayerDefn(), out int? idIndex);
        return idIndex == null 
            ? string.Empty 
            : feature.GetFieldAsString(idIndex.Value);
    }

    /// <summary>
    /// Falls back to the OGR layer name when no layer-label field exists, so items are then grouped
    /// by their source layer.
    /// </summary>
    private static string GetLayerField(Layer layer, Feature feature)
    {
        GetLayerFieldIndex(layer.GetLayerDefn(), out int? layerIndex);

        return layerIndex == null 
            ? layer.GetName() 
            : feature.GetFieldAsString(layerIndex.Value);
    }

    /// <summary>
    /// Returns null when no number field exists or its value holds no usable digits.
    /// </summary>
    private static int? GetNumber(Layer layer, Feature feature)
    {
        GetNumberFieldIndex(layer.GetLayerDefn(), out int? numberIndex);
        return GetNumberFromFeature(feature, numberIndex);
    }

    /// <summary>
    /// Fills Wkt and epsgCode from the layer's spatial reference, leaving them empty and null when
    /// there is none. Reading the reference is tried twice, and only the first failure is logged; a
    /// second failure means no reference.
    /// </summary>
    private static void GetCrs(Layer layer, out string Wkt, out int? epsgCode)
    {
        SpatialReference crs = null;
        Wkt = string.Empty;
        epsgCode = null;

        try
        {
            crs = layer.GetSpatialRef();
        }
        catch (Exception e)
        {
            var sendToRaygun = false;
            ExceptionReporter.LogException(e, sendToRaygun);

            try
            {
                crs = layer.GetSpatialRef();
            }
            catch
            {
                crs = null;
            }
        }

        if (crs == null)
        {
            return;
        }

        try
        {
            try
            {
                // A failure to identify an EPSG code is ignored; the authority code read below is
                // then whatever the reference already carried, if any.
                crs.AutoIdentifyEPSG();
            }
            catch (Exception)
            {
            }

            // Passing null asks for the authority code of the root node; a missing or non-numeric
            // code leaves epsgCode null.
            if (int.TryParse(crs.GetAuthorityCode(null) ?? string.Empty, out int code))
            {
                epsgCode = code;
            }

            // If the export throws, the catch logs it; Wkt stays empty while any EPSG code found
            // above is kept.
            Wkt = CoordinateHelper.ExportWkt(crs);
        }
        catch (Exception e)
        {
            ExceptionReporter.LogError(e, false);
        }
    }

    /// <summary>
    /// A feature without a style string gives a null colour.
    /// </summary>
    private static Color? GetColor(Feature feature)
    {
        string style = feature.GetStyleString();
        return style == null
            ? (Color?)null
            : ExtractFeatureColor(style);
    }

    /// <summary>
    /// Parses the width from the style string and buckets it. A missing style, a missing width or a
    /// width without the expected unit suffix gives null.
    /// </summary>
    private static LineThickness? GetLineThickness(Feature feature)
    {
        double? width = feature.GetStyleString() == null
            ? (double?)null
            : ExtractFeatureWidth(feature.GetStyleString());
        if (width != null)
        {
            return LineThicknessFromWidth((double)width);
        }

        return null;
    }

    /// <summary>
    /// Reads the same width value as GetLineThickness but buckets it as a point symbol size.
    /// </summary>
    private static PointSymbolSize? GetFeatureSize(Feature feature)
    {
        double? diameter = feature.GetStyleString() == null
            ? (double?)null
            : ExtractFeatureWidth(feature.GetStyleString());
        if (diameter != null)
        {
            return PointSymbolSizeFromWidth((double)diameter);
        }

        return null;
    }

    private static void GetIdFieldIndex(FeatureDefn layerDefinition, out int? index)
    {
        index = GetIndexOf(layerDefinition, CsvConstants.DescriptorLabels);
    }

    private static void GetNumberFieldIndex(FeatureDefn layerDefinition, out int? index)
    {
        index = GetIndexOf(layerDefinition, CsvConstants.NumberLabels);
    }

    private static void GetLayerFieldIndex(FeatureDefn layerDefinition, out int? index)
    {
        index = GetIndexOf(layerDefinition, CsvConstants.LayerLabels);
    }

    /// <summary>
    /// Finds a style marker, then the width key after it, and takes the text up to the next comma
    /// or closing parenthesis, whichever comes first. The value must end with the letter g, which
    /// is stripped before parsing; for example, a value of 2g gives 2, while a value without that
    /// suffix gives null. Parsing uses a fixed culture, so the decimal separator does not follow
    /// the user's settings.
    /// </summary>
    private static double? ExtractFeatureWidth(string style)
    {
        var i = style.IndexOf(StringResolver.ResolveString(-1973044190));
        if (i == -1)
        {
            return null;
        }

        var part = style.Substring(i);
        var w = StringResolver.ResolveString(-1973044184);
        var setBeginIndex = part.IndexOf(w);
        if (setBeginIndex == -1)
        {
            return null;
        }

        setBeginIndex += w.Length;
        var s = part.Substring(setBeginIndex);
        var commaIndex = s.IndexOf(',') == -1 ? int.MaxValue : s.IndexOf(',');
        var bracketIndex = s.IndexOf(')') == -1 ? int.MaxValue : s.IndexOf(')');
        // When neither a comma nor a parenthesis follows, both indexes stay at int.MaxValue and
        // the value is treated as unterminated.
        var ends = Math.Min(commaIndex, bracketIndex);
        if (ends == int.MaxValue)
        {
            return null;
        }

        var lineWidthString = s.Substring(0, ends);
        if (lineWidthString[lineWidthString.Length - 1] == 'g')
        {
            return Convert.ToDouble(lineWidthString.Substring(0, lineWidthString.Length - 1),
                new CultureInfo(StringResolver.ResolveString(-1973044175)));
        }

        return null;
    }

    /// <summary>
    /// Uses the same leading marker as ExtractFeatureWidth, then reads the six characters after a
    /// colour key as red, green and blue hex pairs. For example, FF8000 gives red 255, green 128
    /// and blue 0. Any characters after those six are ignored.
    /// </summary>
    private static Color? ExtractFeatureColor(string style)
    {
        var i = style.IndexOf(StringResolver.ResolveString(-1973044190));
        if (i == -1)
        {
            return null;
        }

        style = style.Substring(i);
        var c = StringResolver.ResolveString(-1973043771);
        var setBeginIndex = style.IndexOf(c);
        if (setBeginIndex == -1)
        {
            return null;
        }

        setBeginIndex += c.Length;
        var colorLength = 6;
        // This expects exactly six hex digits after the marker. A shorter remainder or a non-hex
        // pair gives no colour.
        if (style.Length < setBeginIndex + colorLength)
        {
            return null;
        }

        var rgbString = style.Substring(setBeginIndex, colorLength);
        string r = rgbString.Substring(0, 2);
        string g = rgbString.Substring(2, 2);
        string b = rgbString.Substring(4, 2);
        // Alpha is always fully opaque, because only six characters are read and none of them is
        // taken as alpha.
        byte a = 0xff;
        if (!byte.TryParse(r, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte rb)
            || !byte.TryParse(g, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte gb)
            || !byte.TryParse(b, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte bb))
        {
            return null;
        }

        return Color.FromArgb(a, rb, gb, bb);
    }

    /// <summary>
    /// Each member is handled with the parent feature's attributes and style, so all parts of one
    /// feature share its id, number, layer and colour.
    /// </summary>
    private static void AddGeometryCollectionFeatures(Layer layer, CompoundCoordinateSystem compoundCoordinateSystem,
        Feature feature, Geometry geometry, List<DrawableItem> allFeatures)
    {
        for (int i = 0; i < geometry.GetGeometryCount(); i++)
        {
            Geometry geometryRef = geometry.GetGeometryRef(i);

            GetAllFeatures(layer, compoundCoordinateSystem, feature, geometryRef, allFeatures);
        }
    }

    /// <summary>
    /// Reads only the first coordinate, storing X as longitude and Y as latitude.
    /// </summary>
    private static Point2D GetPoint(Geometry geometry)
    {
        var longitude = geometry.GetX(0);
        var latitude = geometry.GetY(0);

        return new Point2D(longitude, latitude);
    }

    private static Vector32 GetPoint3D(Geometry geometry)
    {
        var longitude = geometry.GetX(0);
        var latitude = geometry.GetY(0);
        var elevation = geometry.GetZ(0);

        return new Vector32(longitude, latitude, elevation);
    }

    /// <summary>
    /// Copies every vertex in order and drops Z; an empty geometry gives an empty list.
    /// </summary>
    private static List<Point2D> GetPolyLineString(Geometry geometry)
    {
        var result = new List<Point2D>();

        for (int i = 0; i < geometry.GetPointCount(); ++i)
        {
            result.Add(new Point2D(geometry.GetX(i), geometry.GetY(i)));
        }

        return result;
    }

    /// <summary>
    /// Works like GetPolyLineString but appends the first point once more, so three stored points
    /// give four. A line whose last point already equals its start therefore ends with that point
    /// twice.
    /// </summary>
    private static List<Point2D> GetPoitsForPolygon(Geometry geometry)
    {
        var result = new List<Point2D>();

        for (int i = 0; i < geometry.GetPointCount(); ++i)
        {
            result.Add(new Point2D(geometry.GetX(i), geometry.GetY(i)));
        }

        if (result.Count > 0)
        {
            result.Add(result[0]);
        }

        return result;
    }

    /// <summary>
    /// Copies every vertex with its Z, in order, without closing the list.
    /// </summary>
    private static List<Vector32> GetBoundaryVertices(Geometry geometry)
    {
        var result = new List<Vector32>();

        for (int i = 0; i < geometry.GetPointCount(); ++i)
        {
            result.Add(new Vector32(geometry.GetX(i), geometry.GetY(i), geometry.GetZ(i)));
        }

        return result;
    }

    /// <summary>
    /// Closes the vertex list the same way GetPoitsForPolygon does, while keeping Z.
    /// </summary>
    private static List<Vector32> GetPolyFoBoundariesLineString(Geometry geometry)
    {
        var result = new List<Vector32>();

        for (int i = 0; i < geometry.GetPointCount(); ++i)
        {
            result.Add(new Vector32(geometry.GetX(i), geometry.GetY(i), geometry.GetZ(i)));
        }

        if (result.Count > 0)
        {
            result.Add(result[0]);
        }

        return result;
    }

    /// <summary>
    /// Keeps only the digit characters of the field and parses them as one integer, so "P-12a3"
    /// gives 123. A value with no digits, or one too large for int such as eleven nines, gives
    /// null.
    /// </summary>
    private static int? GetNumberFromFeature(Feature feature, int? numberIndex)
    {
        string number = numberIndex.HasValue ? feature.GetFieldAsString(numberIndex.Value) : string.Empty;
        string digit = string.Empty;

        for (int i = 0; i < number.Length; i++)
        {
            if (char.IsDigit(number[i]))
            {
                digit = digit + number[i];
            }
        }

        int? decNumber = null;

        if (digit != string.Empty && int.TryParse(digit, out int decParser))
        {
            decNumber = decParser;
        }

        return decNumber;
    }
}
