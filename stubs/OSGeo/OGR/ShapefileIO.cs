// Stand-in for OSGeo.OGR's "ESRI Shapefile" driver: reads and writes .shp/.shx/.dbf/.prj through
// NetTopologySuite.IO.Esri.Shapefile, turning its geometries and records into OGR's and back.
// Own code, written from DorveTo's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace OSGeo.OGR
{
    internal static class ShapefileIO
    {
        public static Layer Read(string path)
        {
            // Shapes that break the format's rules (such as ring order) are mended, not refused, as OGR reads them.
            using (var reader = Shapefile.OpenRead(path, new ShapefileReaderOptions { GeometryBuilderMode = GeometryBuilderMode.QuickFixInvalidShapes }))
            {
                bool hasZ = reader.ShapeType.HasZ();
                bool hasM = reader.ShapeType.HasM() && !hasZ;
                OSR.SpatialReference reference = null;
                if (!string.IsNullOrWhiteSpace(reader.Projection))
                {
                    try
                    {
                        reference = new OSR.SpatialReference(reader.Projection);
                    }
                    catch (ApplicationException)
                    {
                        // A .prj that is not WKT1 leaves the layer without a coordinate system.
                    }
                }

                var layer = new Layer(Path.GetFileNameWithoutExtension(path), reference, LayerType(reader.ShapeType), null, new string[0]);
                for (int i = 0; i < reader.Fields.Count; i++)
                {
                    DbfField field = reader.Fields[i];
                    FieldType type = field.FieldType == DbfType.Character || field.FieldType == DbfType.Date || field.FieldType == DbfType.Logical
                        ? FieldType.OFTString
                        : field.NumericScale > 0 || field.FieldType == DbfType.Float ? FieldType.OFTReal : FieldType.OFTInteger;
                    var definition = new FieldDefn(field.Name, type);
                    definition.SetWidth(field.Length);
                    definition.SetPrecision(field.NumericScale);
                    layer.Definition.AddFieldDefn(definition);
                }

                while (reader.Read(out bool deleted))
                {
                    if (deleted)
                    {
                        continue;
                    }

                    var feature = new Feature(layer.Definition);
                    for (int i = 0; i < reader.Fields.Count; i++)
                    {
                        feature.Values[i] = reader.Fields[i].Value;
                    }

                    feature.SetGeometry(FromNts(reader.Geometry, hasZ, hasM));
                    layer.Features.Add(feature);
                }

                return layer;
            }
        }

        public static void Write(Layer layer)
        {
            ShapeType shapeType = ShapeTypeOf(layer);
            var fields = layer.Definition.Fields.Select(ToDbf).ToArray();
            var options = new ShapefileWriterOptions(shapeType, fields)
            {
                Encoding = EncodingOf(layer),
                Projection = layer.GetSpatialRef()?.Root?.ToString(),
            };
            bool hasZ = shapeType.HasZ();
            using (ShapefileWriter writer = Shapefile.OpenWrite(layer.OutputPath, options))
            {
                foreach (Feature feature in layer.Features)
                {
                    var attributes = new AttributesTable();
                    for (int i = 0; i < fields.Length; i++)
                    {
                        attributes.Add(fields[i].Name, ToDbfValue(feature.Values[i], layer.Definition.Fields[i].Type));
                    }

                    writer.Write(new NetTopologySuite.Features.Feature(ToNts(feature.GetGeometryRef(), hasZ), attributes));
                }
            }
        }

        private static Encoding EncodingOf(Layer layer)
        {
            string name = Option(layer, "ENCODING");
            return string.IsNullOrEmpty(name) ? Encoding.UTF8 : Encoding.GetEncoding(name);
        }

        private static string Option(Layer layer, string key) =>
            layer.Options.Where(o => o != null && o.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                .Select(o => o.Substring(key.Length + 1)).FirstOrDefault();

        private static ShapeType ShapeTypeOf(Layer layer)
        {
            string shpt = Option(layer, "SHPT")?.ToUpperInvariant();
            if (shpt != null)
            {
                switch (shpt)
                {
                    case "POINT": return ShapeType.Point;
                    case "ARC": return ShapeType.PolyLine;
                    case "POLYGON": return ShapeType.Polygon;
                    case "MULTIPOINT": return ShapeType.MultiPoint;
                    case "POINTM": return ShapeType.PointM;
                    case "ARCM": return ShapeType.PolyLineM;
                    case "POLYGONM": return ShapeType.PolygonM;
                    case "MULTIPOINTM": return ShapeType.MultiPointM;
                    case "POINTZ":
                    case "POINTZM": return ShapeType.PointZM;
                    case "ARCZ":
                    case "ARCZM": return ShapeType.PolyLineZM;
                    case "POLYGONZ":
                    case "POLYGONZM": return ShapeType.PolygonZM;
                    case "MULTIPOINTZ":
                    case "MULTIPOINTZM": return ShapeType.MultiPointZM;
                }

                // Any other value (DorveTo's own come through StringResolver) leaves the choice to
                // the layer's geometry type, which names the same shape type.
            }

            bool z = ((int)layer.GeometryType & 0x80000000) != 0 || (int)layer.GeometryType / 1000 % 2 == 1;
            switch (((int)layer.GeometryType & 0xFFFF) % 1000)
            {
                case 1: return z ? ShapeType.PointZM : ShapeType.Point;
                case 2:
                case 5:
                case 101: return z ? ShapeType.PolyLineZM : ShapeType.PolyLine;
                case 3:
                case 6: return z ? ShapeType.PolygonZM : ShapeType.Polygon;
                case 4: return z ? ShapeType.MultiPointZM : ShapeType.MultiPoint;
                default: throw new ApplicationException("Geometry type " + layer.GeometryType + " not supported for shapefiles");
            }
        }

        private static wkbGeometryType LayerType(ShapeType shapeType)
        {
            int flat = shapeType.IsPoint() ? 1 : shapeType.IsPolyLine() ? 2 : shapeType.IsPolygon() ? 3 : shapeType.IsMultiPoint() ? 4 : 0;
            return WithDimension(flat, shapeType.HasZ(), shapeType.HasM() && !shapeType.HasZ());
        }

        private static wkbGeometryType WithDimension(int flat, bool hasZ, bool hasM) =>
            hasZ ? (wkbGeometryType)unchecked((int)0x80000000 | flat) : hasM ? (wkbGeometryType)(flat + 2000) : (wkbGeometryType)flat;

        private static DbfField ToDbf(FieldDefn field)
        {
            switch (field.Type)
            {
                case FieldType.OFTInteger:
                    return new DbfNumericInt32Field(field.GetName(), field.Width > 0 ? Math.Min(field.Width, 11) : 10);
                case FieldType.OFTReal:
                    return new DbfNumericDoubleField(field.GetName(), field.Width > 0 ? field.Width : 24, field.Width > 0 ? Math.Min(field.Precision, field.Width - 2) : 15);
                default:
                    return new DbfCharacterField(field.GetName(), field.Width > 0 ? Math.Min(field.Width, 254) : 80);
            }
        }

        private static object ToDbfValue(object value, FieldType type)
        {
            if (value == null)
            {
                return null;
            }

            switch (type)
            {
                case FieldType.OFTInteger:
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case FieldType.OFTReal:
                    double real = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    return double.IsNaN(real) || double.IsInfinity(real) ? (object)null : real;
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static Geometry FromNts(NtsGeometry source, bool hasZ, bool hasM)
        {
            if (source == null || source.IsEmpty)
            {
                return null;
            }

            // OGR reports a one-part multi-line or multi-polygon shape as its single part.
            if ((source is MultiLineString || source is MultiPolygon) && source.NumGeometries == 1)
            {
                source = source.GetGeometryN(0);
            }

            switch (source)
            {
                case Point point:
                    return WithVertices(new Geometry(WithDimension(1, hasZ, hasM)), point.Coordinates);
                case LineString line:
                    return WithVertices(new Geometry(WithDimension(2, hasZ, hasM)), line.Coordinates);
                case Polygon polygon:
                    var result = new Geometry(WithDimension(3, hasZ, hasM));
                    foreach (LineString ring in new[] { polygon.ExteriorRing }.Concat(polygon.InteriorRings))
                    {
                        result.AddGeometry(WithVertices(new Geometry(wkbGeometryType.wkbLinearRing), ring.Coordinates));
                    }

                    return result;
                default:
                    int flat = source is MultiPoint ? 4 : source is MultiLineString ? 5 : source is MultiPolygon ? 6 : 7;
                    var collection = new Geometry(WithDimension(flat, hasZ, hasM));
                    for (int i = 0; i < source.NumGeometries; i++)
                    {
                        collection.AddGeometry(FromNts(source.GetGeometryN(i), hasZ, hasM));
                    }

                    return collection;
            }
        }

        private static Geometry WithVertices(Geometry geometry, IEnumerable<Coordinate> coordinates)
        {
            foreach (Coordinate c in coordinates)
            {
                geometry.AddPoint(c.X, c.Y, double.IsNaN(c.Z) ? 0 : c.Z);
            }

            return geometry;
        }

        private static NtsGeometry ToNts(Geometry geometry, bool hasZ)
        {
            GeometryFactory factory = GeometryFactory.Default;
            if (geometry == null)
            {
                return null;
            }

            Coordinate[] Vertices(Geometry g) => g.Points.Select(p => hasZ ? new CoordinateZ(p.X, p.Y, double.IsNaN(p.Z) ? 0 : p.Z) : new Coordinate(p.X, p.Y)).ToArray();
            // The format wants outer rings clockwise and holes counter-clockwise.
            LinearRing Ring(Geometry g, bool clockwise)
            {
                LinearRing ring = factory.CreateLinearRing(Vertices(g));
                return ring.IsCCW == clockwise ? (LinearRing)ring.Reverse() : ring;
            }

            Polygon ToPolygon(Geometry g) => factory.CreatePolygon(Ring(g.Parts[0], true), g.Parts.Skip(1).Select(h => Ring(h, false)).ToArray());

            switch (((int)geometry.GetGeometryType() & 0xFFFF) % 1000)
            {
                case 1: return factory.CreatePoint(Vertices(geometry)[0]);
                case 2:
                case 101: return factory.CreateLineString(Vertices(geometry));
                case 3: return ToPolygon(geometry);
                case 4: return factory.CreateMultiPoint(geometry.Parts.Select(p => factory.CreatePoint(Vertices(p)[0])).ToArray());
                case 5: return factory.CreateMultiLineString(geometry.Parts.Select(p => factory.CreateLineString(Vertices(p))).ToArray());
                case 6: return factory.CreateMultiPolygon(geometry.Parts.Select(ToPolygon).ToArray());
                default: throw new ApplicationException("Geometry type " + geometry.GetGeometryType() + " not supported for shapefiles");
            }
        }
    }
}
