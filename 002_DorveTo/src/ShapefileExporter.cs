/*
 * Collects drawing entities (points, lines, polylines, closed rings, multi-ring surfaces, text and
 * text blocks) as OGR features in memory, then writes them out as one ESRI Shapefile layer. The
 * constructor uses the export kind to pick three things: the OGR geometry type, the SHPT creation
 * value and the attribute schema held in _featureDefn. Each Write method builds a Feature against
 * that schema, fills its geometry and attributes, and appends it to _features. Only the
 * IDrawingWriter.Clear implementation touches disk: it deletes files sharing the target's base
 * name, then, if any features were collected, creates the layer, copies the schema fields and
 * writes every buffered feature. Write calls must therefore come before Clear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OSGeo.OGR;
using OSGeo.OSR;

/// <summary>
/// Each instance serves one export kind. Apart from the feature buffer, its state is fixed once the
/// constructor returns.
/// </summary>
internal sealed class ShapefileExporter : IDrawingWriter {
    /// <summary>
    /// The directory part becomes the OGR data source and the file name without extension becomes
    /// the layer name; for example "C:\out\roads.shp" gives data source "C:\out" and layer "roads".
    /// The same base name is used for the companion files that are deleted.
    /// </summary>
    private readonly string _filePath;
    private readonly ExportKind _geomType;
    private readonly string _srsWkt;
    /// <summary>
    /// Passed to CreateLayer. The 25D types carry Z values, while Polygon and Text use a plain 2D
    /// polygon type.
    /// </summary>
    private readonly wkbGeometryType _ogrGeomType;
    /// <summary>
    /// Appended to "SHPT=" as a creation option. Line and PolyLine share one value, TriangleMesh
    /// and Surface share one, and Polygon and Text share one.
    /// </summary>
    private readonly string _datasetType;
    /// <summary>
    /// Holds every feature a Write method has built, in call order. Nothing reaches disk until
    /// Clear.
    /// </summary>
    private readonly List<Feature> _features;
    /// <summary>
    /// Not readonly because the Create*AttribTable methods assign it, and they are called from the
    /// constructor rather than written inline there.
    /// </summary>
    private FeatureDefn _featureDefn;

    public ShapefileExporter(string filePath, ExportKind geomType, string srsWkt) {
        _filePath = filePath;
        _geomType = geomType;
        _srsWkt = srsWkt;
        _features = new List<Feature>();

        // Each case pairs a geometry type with the schema whose fields match one Write method, so
        // an instance should only receive calls to that method.
        switch (geomType) {
            case ExportKind.Point:
                _ogrGeomType = wkbGeometryType.wkbPoint25D;
                _datasetType = StringResolver.ResolveString(-1973051265);
                CreatePointAttribTable();
                break;

            // This schema carries ELEV, BEGINELEV, ENDELEV and the two extra real fields, which
            // are the fields WriteLine fills.
            case ExportKind.PolyLine:
                _ogrGeomType = wkbGeometryType.wkbLineString25D;
                _datasetType = StringResolver.ResolveString(-1973051392);
                CreatePolyLineAttribTable();
                break;

            // Shares its geometry and SHPT value with PolyLine, but its schema holds the single
            // measure field that WritePolyline fills.
            case ExportKind.Line:
                _ogrGeomType = wkbGeometryType.wkbLineString25D;
                _datasetType = StringResolver.ResolveString(-1973051392);
                CreateLineSegAttribTable();
                break;

            // One polygon with Z per feature; the schema matches the fields WriteCircle sets.
            case ExportKind.TriangleMesh:
                _ogrGeomType = wkbGeometryType.wkbPolygon25D;
                _datasetType = StringResolver.ResolveString(-1973051369);
                CreateTriangleMeshAttribTable();
                break;

            // One multipolygon with Z per feature; the schema matches the fields WriteCircles
            // sets.
            case ExportKind.Surface:
                _ogrGeomType = wkbGeometryType.wkbMultiPolygon25D;
                _datasetType = StringResolver.ResolveString(-1973051369);
                CreateSurfaceAttribTable();
                break;

            // This schema matches WriteTextBlock, including the font and spacing fields.
            case ExportKind.Polygon:
                _ogrGeomType = wkbGeometryType.wkbPolygon;
                _datasetType = StringResolver.ResolveString(-1973051354);
                CreatePolygonAttribTable();
                break;

            // This schema matches WriteText, including width and rotation.
            case ExportKind.Text:
                _ogrGeomType = wkbGeometryType.wkbPolygon;
                _datasetType = StringResolver.ResolveString(-1973051354);
                CreateTextAttribTable();
                break;

            // An unknown kind fails here, before _featureDefn is ever assigned.
            default:
                throw new ArgumentOutOfRangeException(nameof(geomType), geomType, null);
        }
    }

    /// <summary>
    /// Deletion runs before the empty check, so clearing with no buffered features removes the old
    /// output and writes nothing in its place.
    /// </summary>
    void IDrawingWriter.Clear() {
        DeleteOrthologousFiles();

        if (_features.Count == 0) {
            return;
        }

        var driver = Ogr.GetDriverByName("ESRI Shapefile");
        var dataSrc = Path.GetDirectoryName(_filePath);
        var lyrName = Path.GetFileNameWithoutExtension(_filePath);

        // The data source is opened on the directory, not the .shp path. Disposing it at the end
        // of the block releases the native handle once all features are written.
        using (var dataSource = driver.CreateDataSource(dataSrc, null)) {
            // The spatial reference is parsed from _srsWkt. Setting ENCODING=UTF-8 asks the driver
            // to store attribute text as UTF-8.
            var layer = dataSource.CreateLayer(lyrName, new SpatialReference(_srsWkt), _ogrGeomType, new[] { "SHPT=" + _datasetType, "ENCODING=UTF-8" });

            // Fields are copied in schema order, so the layer's field indices line up with the
            // _featureDefn the buffered features were built from. Passing 0 means inexact field
            // matching is not accepted.
            for (var i = 0; i < _featureDefn.GetFieldCount(); i++) {
                layer.CreateField(_featureDefn.GetFieldDefn(i), 0);
            }

            // The buffer is not emptied afterwards, so a second Clear deletes the files and writes
            // the same features again.
            foreach (var feature in _features) {
                layer.CreateFeature(feature);
            }

        }
    }

    /// <summary>
    /// Builds a single 3D point feature. The coordinates are stored both in the geometry and as
    /// separate X, Y and Z attributes.
    /// </summary>
    void IDrawingWriter.WritePoint(Vector32 point, string layer, int? elevType, string source) {
        var feature = new Feature(_featureDefn);
        var geometry = new Geometry(wkbGeometryType.wkbPoint25D);

        geometry.AddPoint(point.X, point.Y, point.Z);

        feature.SetGeometry(geometry);

        // LAYER gets the name combined with the elevation type (see GetLayerFieldValue), while
        // DESCRIB keeps the layer name exactly as passed.
        feature.SetField("LAYER", GetLayerFieldValue(layer, elevType));
        feature.SetField("DESCRIB", layer);
        // A missing elevation type is stored as -1, so the integer field always receives a value.
        feature.SetField("ELEV_TYPE", GetElevTypeFieldValue(elevType));
        feature.SetField("X", point.X);
        feature.SetField("Y", point.Y);
        feature.SetField("Z", point.Z);
        feature.SetField("SOURCE", source);

        _features.Add(feature);
    }

    /// <summary>
    /// Produces one feature per call, holding the vertex list together with its elevation, slope
    /// and distance attributes from the PolyLine schema.
    /// </summary>
    void IDrawingWriter.WriteLine(ItemList points, string layer, int? elevType, double lineM, double beginM, double endM, double cumDist, double slope, string comment, string source) {
        var feature = new Feature(_featureDefn);
        var geometry = new Geometry(wkbGeometryType.wkbLinearRing);

        // Vertices are added in list order with their Z values. Unlike the ring writers, this does
        // not repeat the first point at the end.
        points.ToList().ForEach(pt => geometry.AddPoint(pt.X, pt.Y, pt.Z));

        feature.SetGeometry(geometry);
        feature.SetField("LAYER", GetLayerFieldValue(layer, elevType));
        feature.SetField("DESCRIB", layer);
        feature.SetField("ELEV_TYPE", GetElevTypeFieldValue(elevType));
        feature.SetField("ELEV", lineM);
        feature.SetField("BEGINELEV", beginM);
        feature.SetField("ENDELEV", endM);
        feature.SetField(StringResolver.ResolveString(-1973051059), cumDist);
        feature.SetField(StringResolver.ResolveString(-1973051044), slope);
        feature.SetField("COMMENT", comment);
        feature.SetField("SOURCE", source);
        _features.Add(feature);
    }

    /// <summary>
    /// Like WriteLine, but carries a single measure value; its fields come from the Line schema.
    /// </summary>
    void IDrawingWriter.WritePolyline(ItemList points, string layer, int? elevType, double measure, string comments, string source) {
        var feature = new Feature(_featureDefn);
        var geometry = new Geometry(wkbGeometryType.wkbLinearRing);

        points.ToList().ForEach(pt => geometry.AddPoint(pt.X, pt.Y, pt.Z));

        feature.SetGeometry(geometry);

        feature.SetField("LAYER", GetLayerFieldValue(layer, elevType));
        feature.SetField("DESCRIB", layer);
        feature.SetField("ELEV_TYPE", GetElevTypeFieldValue(elevType));
        feature.SetField(StringResolver.ResolveString(-1973051081), measure);
        feature.SetField("COMMENT", comments);
        feature.SetField("SOURCE", source);

        _features.Add(feature);
    }

    /// <summary>
    /// Builds one polygon with Z from a single outer ring; it fits the TriangleMesh schema.
    /// </summary>
    void IDrawingWriter.WriteCircle(ItemSequence outerRing, string layer, int? elevType, double elevMax, double area, double perimeter, string comments, string source) {
        var feature = new Feature(_featureDefn);
        var outerGeom = new Geometry(wkbGeometryType.wkbLinearRing);

        // The ring is closed by appending its first point, so A, B, C becomes A, B, C, A. An empty
        // sequence fails on the index before any feature is added.
        var ringPoints = outerRing.ToList();
        ringPoints.Add(ringPoints[0]);
        ringPoints.ForEach(pt => outerGeom.AddPoint(pt.X, pt.Y, pt.Z));

        // The ring becomes the polygon's only ring, so the result has no holes.
        var polygonGeom = new Geometry(wkbGeometryType.wkbPolygon25D);
        polygonGeom.AddGeometry(outerGeom);

        feature.SetField("LAYER", GetLayerFieldValue(layer, elevType));
        feature.SetField("DESCRIB", layer);
        feature.SetField("ELEV_TYPE", GetElevTypeFieldValue(elevType));
        feature.SetField(StringResolver.ResolveString(-1973051023), elevMax);
        feature.SetField(StringResolver.ResolveString(-1973051133), area);
        feature.SetField(StringResolver.ResolveString(-1973051118), perimeter);
        feature.SetField("SOURCE", source);
        feature.SetField("COMMENT", comments);
        // The geometry is attached after the attributes. Both land on the same feature before it
        // is buffered, so the order has no effect on the output.
        feature.SetGeometry(polygonGeom);

        _features.Add(feature);
    }

    /// <summary>
    /// All rings become one feature. Each ring is its own hole-free polygon inside a single
    /// multipolygon. Note that source comes before comments here, the reverse of WriteCircle.
    /// </summary>
    void IDrawingWriter.WriteCircles(IEnumerable<ItemSequence> rings, string layer, int? elevType, double elevMax, double elevMin, double area, double perimeter, string source, string comments) {
        var feature = new Feature(_featureDefn);
        var surfaceGeom = new Geometry(wkbGeometryType.wkbMultiPolygon25D);

        foreach (var ring in rings) {
            var outerGeom = new Geometry(wkbGeometryType.wkbLinearRing);

            var ringPoints = ring.ToList();
            // Every ring is closed the same way as in WriteCircle, and an empty ring fails on the
            // index. An empty rings collection yields a multipolygon with no parts.
            ringPoints.Add(ringPoints[0]);
            ringPoints.ForEach(pt => outerGeom.AddPoint(pt.X, pt.Y, pt.Z));

            var polygonGeom = new Geometry(wkbGeometryType.wkbPolygon25D);
            polygonGeom.AddGeometry(outerGeom);
            surfaceGeom.AddGeometry(polygonGeom);
        }

        feature.SetField("LAYER", GetLayerFieldValue(layer, elevType));
        feature.SetField("DESCRIB", layer);
        feature.SetField("ELEV_TYPE", GetElevTypeFieldValue(elevType));

        feature.SetField(StringResolver.ResolveString(-1973051023), elevMax);
        feature.SetField(StringResolver.ResolveString(-1973051099), elevMin);

        feature.SetField(StringResolver.ResolveString(-1973051133), area);
        feature.SetField(StringResolver.ResolveString(-1973051118), perimeter);

        feature.SetField("SOURCE", source);
        feature.SetField("COMMENT", comments);

        feature.SetGeometry(surfaceGeom);

        _features.Add(feature);
    }

    /// <summary>
    /// The outline comes from GetPolygonGeometry, so it is 2D and may have holes. Height, width,
    /// rotation and the text string are stored as attributes; this fits the Text schema.
    /// </summary>
    void IDrawingWriter.WriteText(ReadOnlyPointList outerRing, IReadOnlyList<ReadOnlyPointList> innerRings, string layer, int? elevType, double elevMax, double area, string source, double height, double width, double rotation, string text, double? offsetX, double? offsetY, string comments) {
        var feature = new Feature(_featureDefn);
        var polygonGeom = GetPolygonGeometry(outerRing, innerRings);

        feature.SetField("LAYER", GetLayerFieldValue(layer, elevType));
        feature.SetField("DESCRIB", layer);
        feature.SetField("ELEV_TYPE", GetElevTypeFieldValue(elevType));
        feature.SetField(StringResolver.ResolveString(-1973051023), elevMax);
        feature.SetField(StringResolver.ResolveString(-1973051133), area);
        feature.SetField(StringResolver.ResolveString(-1973050682), height);
        feature.SetField(StringResolver.ResolveString(-1973050677), width);
        feature.SetField(StringResolver.ResolveString(-1973050671), rotation);
        feature.SetField(StringResolver.ResolveString(-1973050652), text);
        feature.SetField("SOURCE", source);
        feature.SetField("COMMENT", comments);
        // Null offsets are written as NaN, so the real fields always receive a number.
        feature.SetField(StringResolver.ResolveString(-1973050636), offsetX ?? double.NaN);
        feature.SetField(StringResolver.ResolveString(-1973050632), offsetY ?? double.NaN);
        feature.SetGeometry(polygonGeom);

        _features.Add(feature);
    }

    /// <summary>
    /// Uses the same outline handling as WriteText but has no width or rotation. It adds a font
    /// name plus font size, line spacing and scale, each written as NaN when null; this fits the
    /// Polygon schema.
    /// </summary>
    void IDrawingWriter.WriteTextBlock(ReadOnlyPointList outerRing, IReadOnlyList<ReadOnlyPointList> innerRings, string layer, int? elevType, double elevMax, double area, string source, double height, string text, double? offsetX, double? offsetY, string fontName, double? fontSize, double? lineSpacing, double? scale, string comments) {
        var feature = new Feature(_featureDefn);
        var polygonGeom = GetPolygonGeometry(outerRing, innerRings);

        feature.SetField("LAYER", GetLayerFieldValue(layer, elevType));
        feature.SetField("DESCRIB", layer);
        feature.SetField("ELEV_TYPE", GetElevTypeFieldValue(elevType));
        feature.SetField(StringResolver.ResolveString(-1973051023), elevMax);
        feature.SetField(StringResolver.ResolveString(-1973051133), area);
        feature.SetField(StringResolver.ResolveString(-1973050682), height);
        feature.SetField(StringResolver.ResolveString(-1973050652), text);
        feature.SetField("SOURCE", source);
        feature.SetField("COMMENT", comments);
        feature.SetField(StringResolver.ResolveString(-1973050636), offsetX ?? double.NaN);
        feature.SetField(StringResolver.ResolveString(-1973050632), offsetY ?? double.NaN);
        feature.SetField(StringResolver.ResolveString(-1973050740), fontName);
        feature.SetField(StringResolver.ResolveString(-1973050721), fontSize ?? double.NaN);
        feature.SetField(StringResolver.ResolveString(-1973050719), lineSpacing ?? double.NaN);
        feature.SetField(StringResolver.ResolveString(-1973303981), scale ?? double.NaN);
        feature.SetGeometry(polygonGeom);

        _features.Add(feature);
    }

    /// <summary>
    /// Maps null to -1 and passes any other value through unchanged; for example 3 stays 3.
    /// </summary>
    private static int GetElevTypeFieldValue(int? elevType) {
        return elevType == null ? -1 : elevType.Value;
    }

    /// <summary>
    /// With a non-empty layer, "Roads" and 2 give "Roads_2", while "Roads" and null give "Roads".
    /// An empty layer switches to a resolved default name, or a resolved format string filled with
    /// the elevation type. A null layer does not equal string.Empty, so it takes the first branch:
    /// null with no elevation type, "_2" with 2.
    /// </summary>
    private static string GetLayerFieldValue(string layer, int? elevType) {
        string layerCode;

        if (layer != string.Empty) {
            layerCode = elevType == null ? layer : $"{layer}_{elevType.Value}";
        }
        else {
            layerCode = elevType == null ? StringResolver.ResolveString(-1973303491) : string.Format(StringResolver.ResolveString(-1973028624), elevType.Value);
        }
        return layerCode;
    }

    /// <summary>
    /// Eight resolved suffixes that DeleteOrthologousFiles appends directly to the base name. The
    /// strings themselves therefore decide any separator.
    /// </summary>
    private static List<string> GetOrthologousFileExtensions() {
        return new List<string> {
            StringResolver.ResolveString(-1973043981),
            StringResolver.ResolveString(-1973050701),
            StringResolver.ResolveString(-1973050810),
            StringResolver.ResolveString(-1973050803),
            StringResolver.ResolveString(-1973050800),
            StringResolver.ResolveString(-1973050777),
            StringResolver.ResolveString(-1973050774),
            StringResolver.ResolveString(-1973050767)
        };
    }

    /// <summary>
    /// Builds a 2D polygon whose first ring is the exterior and whose later rings are the inner
    /// rings in enumeration order. Each ring is closed by repeating its first point, and
    /// AddPoint_2D drops any Z. An empty ring fails on the index, and a null innerRings throws when
    /// the loop starts.
    /// </summary>
    private static Geometry GetPolygonGeometry(ReadOnlyPointList outerRing, IEnumerable<ReadOnlyPointList> innerRings) {
        var outerPolygon = new Geometry(wkbGeometryType.wkbLinearRing);

        var outerPoints = GeometryExtensions5.ToPointList(outerRing).ToList();
        outerPoints.Add(outerPoints[0]);
        outerPoints.ForEach(pt => outerPolygon.AddPoint_2D(pt.X, pt.Y));

        var polyGon = new Geometry(wkbGeometryType.wkbPolygon);
        polyGon.AddGeometry(outerPolygon);

        foreach (var innerRing in innerRings) {
            var innerPolygon = new Geometry(wkbGeometryType.wkbLinearRing);
            var innerPoints = GeometryExtensions5.ToPointList(innerRing).ToList();
            innerPoints.Add(innerPoints[0]);
            innerPoints.ForEach(pt => innerPolygon.AddPoint_2D(pt.X, pt.Y));
            polyGon.AddGeometry(innerPolygon);
        }

        return polyGon;
    }

    /// <summary>
    /// All seven schemas share one resolved definition name. The field order set here is the order
    /// Clear copies to the layer. Strings are 50 wide and numbers are 20 wide with precision 6,
    /// except SOURCE, whose precision is 0.
    /// </summary>
    private void CreatePointAttribTable() {
        _featureDefn = new FeatureDefn(StringResolver.ResolveString(-1973050880));
        _featureDefn.AddFieldDefn(Field("LAYER", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("DESCRIB", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("ELEV_TYPE", FieldType.OFTInteger, 20, 6));
        _featureDefn.AddFieldDefn(Field("X", FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field("Y", FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field("Z", FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field("SOURCE", FieldType.OFTString, 50, 0));
    }

    /// <summary>
    /// Schema for WriteLine: three elevation reals, two further resolved real fields, then COMMENT
    /// and SOURCE.
    /// </summary>
    private void CreatePolyLineAttribTable() {
        _featureDefn = new FeatureDefn(StringResolver.ResolveString(-1973050880));
        _featureDefn.AddFieldDefn(Field("LAYER", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("DESCRIB", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("ELEV_TYPE", FieldType.OFTInteger, 20, 6));
        _featureDefn.AddFieldDefn(Field("ELEV", FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field("BEGINELEV", FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field("ENDELEV", FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051059), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051044), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field("COMMENT", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("SOURCE", FieldType.OFTString, 50, 0));
    }

    /// <summary>
    /// Schema for WritePolyline: one resolved real measure field between ELEV_TYPE and COMMENT.
    /// </summary>
    private void CreateLineSegAttribTable() {
        _featureDefn = new FeatureDefn(StringResolver.ResolveString(-1973050880));
        _featureDefn.AddFieldDefn(Field("LAYER", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("DESCRIB", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("ELEV_TYPE", FieldType.OFTInteger, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051081), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field("COMMENT", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("SOURCE", FieldType.OFTString, 50, 0));
    }

    /// <summary>
    /// Schema for WriteCircle: maximum elevation, area and perimeter reals.
    /// </summary>
    private void CreateTriangleMeshAttribTable() {
        _featureDefn = new FeatureDefn(StringResolver.ResolveString(-1973050880));
        _featureDefn.AddFieldDefn(Field("LAYER", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("DESCRIB", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("ELEV_TYPE", FieldType.OFTInteger, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051023), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051133), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051118), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field("COMMENT", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("SOURCE", FieldType.OFTString, 50, 0));
    }

    /// <summary>
    /// Schema for WriteCircles: it adds a minimum-elevation real alongside maximum, area and
    /// perimeter.
    /// </summary>
    private void CreateSurfaceAttribTable() {
        _featureDefn = new FeatureDefn(StringResolver.ResolveString(-1973050880));
        _featureDefn.AddFieldDefn(Field("LAYER", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("DESCRIB", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("ELEV_TYPE", FieldType.OFTInteger, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051023), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051099), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051133), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051118), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field("COMMENT", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("SOURCE", FieldType.OFTString, 50, 0));
        // These four trailing fields are declared as strings, and WriteCircles does not set them,
        // so they stay unset in its features.
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050682), FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050677), FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050671), FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050652), FieldType.OFTString, 50, 6));
    }

    /// <summary>
    /// Schema for WriteTextBlock: the text attributes follow SOURCE, with the font name as a string
    /// and the remaining values as reals.
    /// </summary>
    private void CreatePolygonAttribTable() {
        _featureDefn = new FeatureDefn(StringResolver.ResolveString(-1973050880));
        _featureDefn.AddFieldDefn(Field("LAYER", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("DESCRIB", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("ELEV_TYPE", FieldType.OFTInteger, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051023), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051133), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field("COMMENT", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("SOURCE", FieldType.OFTString, 50, 0));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050682), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050652), FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050636), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050632), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050740), FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050721), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050719), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973303981), FieldType.OFTReal, 20, 6));
    }

    /// <summary>
    /// Schema for WriteText: height, width, rotation and offsets are reals, and the text itself is
    /// a string.
    /// </summary>
    private void CreateTextAttribTable() {
        _featureDefn = new FeatureDefn(StringResolver.ResolveString(-1973050880));
        _featureDefn.AddFieldDefn(Field("LAYER", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("DESCRIB", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("ELEV_TYPE", FieldType.OFTInteger, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051023), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973051133), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field("COMMENT", FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field("SOURCE", FieldType.OFTString, 50, 0));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050682), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050677), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050671), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050652), FieldType.OFTString, 50, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050636), FieldType.OFTReal, 20, 6));
        _featureDefn.AddFieldDefn(Field(StringResolver.ResolveString(-1973050632), FieldType.OFTReal, 20, 6));
    }

    /// <summary>
    /// Wraps FieldDefn creation so every schema line states name, type, width and precision in one
    /// call.
    /// </summary>
    private FieldDefn Field(string name, FieldType fieldType, int width, int precision) {
        var fieldDef = new FieldDefn(name, fieldType);
        fieldDef.SetWidth(width);
        fieldDef.SetPrecision(precision);

        return fieldDef;
    }

    /// <summary>
    /// Removes every existing file named after the target's base name with one of the listed
    /// suffixes. A rerun therefore starts without files from an earlier export beside the new ones.
    /// Missing files are skipped, and a file that cannot be deleted makes File.Delete throw.
    /// </summary>
    private void DeleteOrthologousFiles() {
        var dataSrc = Path.GetDirectoryName(_filePath);
        var lyrName = Path.GetFileNameWithoutExtension(_filePath);

        // Builds, for example, "C:\out\roads" plus the suffix for the target "C:\out\roads.shp".
        Func<string, string> getFile = (ext) => Path.Combine(dataSrc, $"{lyrName}{ext}");

        foreach (var ext in GetOrthologousFileExtensions()) {
            var orthologousFileName = getFile(ext);

            if (File.Exists(orthologousFileName)) {
                File.Delete(orthologousFileName);
            }
        }
    }
}
