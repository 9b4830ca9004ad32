// Stand-in for SharpKml.Engine (a KML library no registry serves): parses KML text into the Dom
// objects (elements matched by local name, so KML 2.0-2.2 all read; unknown elements skipped),
// opens the root KML of a KMZ archive, and writes a KML 2.2 file. Own code, written from DorveTo's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using SharpKml.Base;
using SharpKml.Dom;

namespace SharpKml.Engine
{
    public sealed class Parser
    {
        public Element Root { get; private set; }

        /// <summary>Malformed XML throws XmlException.</summary>
        public void Parse(Stream input, bool namespaces)
        {
            Root = ReadRoot(XDocument.Load(input).Root);
        }

        public void ParseString(string xml, bool namespaces)
        {
            Root = ReadRoot(XDocument.Parse(xml).Root);
        }

        private static Element ReadRoot(XElement root)
        {
            if (root.Name.LocalName == "kml")
            {
                var kml = new Kml();
                kml.Feature = root.Elements().Select(ReadFeature).FirstOrDefault(f => f != null);
                return kml;
            }

            return ReadFeature(root);
        }

        private static Feature ReadFeature(XElement element)
        {
            Feature feature;
            switch (element.Name.LocalName)
            {
                case "Document":
                    feature = new Document();
                    break;
                case "Folder":
                    feature = new Folder();
                    break;
                case "Placemark":
                    var placemark = new Placemark();
                    placemark.Geometry = element.Elements().Select(ReadGeometry).FirstOrDefault(g => g != null);
                    feature = placemark;
                    break;
                default:
                    return null;
            }

            feature.Id = (string)element.Attribute("id");
            feature.Name = Child(element, "name")?.Trim();
            feature.StyleUrl = ReadUri(Child(element, "styleUrl"));
            foreach (XElement child in element.Elements())
            {
                if (ReadStyleSelector(child) is StyleSelector style)
                {
                    feature.AddStyle(style);
                }
                else if (feature is Container container && ReadFeature(child) is Feature member)
                {
                    container.AddFeature(member);
                }
            }

            return feature;
        }

        private static Geometry ReadGeometry(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "Point":
                    return new Dom.Point { Id = (string)element.Attribute("id"), Coordinate = ReadCoordinates(element).FirstOrDefault() };
                case "LineString":
                    return new LineString { Id = (string)element.Attribute("id"), Coordinates = ReadCoordinates(element) };
                case "LinearRing":
                    return new LinearRing { Id = (string)element.Attribute("id"), Coordinates = ReadCoordinates(element) };
                case "Polygon":
                    var polygon = new Polygon { Id = (string)element.Attribute("id") };
                    foreach (XElement boundary in element.Elements())
                    {
                        List<LinearRing> rings = boundary.Elements().Where(e => e.Name.LocalName == "LinearRing").Select(e => (LinearRing)ReadGeometry(e)).ToList();
                        if (boundary.Name.LocalName == "outerBoundaryIs" && rings.Count > 0)
                        {
                            polygon.OuterBoundary = new OuterBoundary { LinearRing = rings[0] };
                        }
                        else if (boundary.Name.LocalName == "innerBoundaryIs")
                        {
                            rings.ForEach(ring => polygon.AddInnerBoundary(new InnerBoundary { LinearRing = ring }));
                        }
                    }

                    return polygon;
                case "MultiGeometry":
                    var multiple = new MultipleGeometry { Id = (string)element.Attribute("id") };
                    foreach (Geometry part in element.Elements().Select(ReadGeometry).Where(g => g != null))
                    {
                        multiple.AddGeometry(part);
                    }

                    return multiple;
                default:
                    return null;
            }
        }

        /// <summary>"lon,lat[,alt]" tuples separated by white space; tuples that are not numbers are skipped.</summary>
        private static CoordinateCollection ReadCoordinates(XElement element)
        {
            var result = new CoordinateCollection();
            foreach (string tuple in (Child(element, "coordinates") ?? string.Empty).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                double[] values = tuple.Split(',').Select(t => double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : double.NaN).ToArray();
                if (values.Length < 2 || values.Take(Math.Min(values.Length, 3)).Any(double.IsNaN))
                {
                    continue;
                }

                result.Add(values.Length >= 3 ? new Vector(values[1], values[0], values[2]) : new Vector(values[1], values[0]));
            }

            return result;
        }

        private static StyleSelector ReadStyleSelector(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "Style":
                    var style = new Style { Id = (string)element.Attribute("id") };
                    foreach (XElement child in element.Elements())
                    {
                        if (child.Name.LocalName == "LineStyle")
                        {
                            style.Line = new LineStyle { Id = (string)child.Attribute("id"), Color = ReadColor(child) };
                        }
                        else if (child.Name.LocalName == "LabelStyle")
                        {
                            style.Label = new LabelStyle { Id = (string)child.Attribute("id"), Color = ReadColor(child) };
                        }
                    }

                    return style;
                case "StyleMap":
                    var map = new StyleMapCollection { Id = (string)element.Attribute("id") };
                    foreach (XElement pair in element.Elements().Where(e => e.Name.LocalName == "Pair"))
                    {
                        map.Add(new Pair
                        {
                            Id = (string)pair.Attribute("id"),
                            State = Child(pair, "key")?.Trim(),
                            StyleUrl = ReadUri(Child(pair, "styleUrl")),
                            Selector = pair.Elements().Select(ReadStyleSelector).FirstOrDefault(s => s != null),
                        });
                    }

                    return map;
                default:
                    return null;
            }
        }

        private static Color32? ReadColor(XElement style) => Child(style, "color") is string text ? Color32.Parse(text) : (Color32?)null;

        private static Uri ReadUri(string text) => string.IsNullOrWhiteSpace(text) ? null : new Uri(text.Trim(), UriKind.RelativeOrAbsolute);

        private static string Child(XElement element, string localName) =>
            element.Elements().FirstOrDefault(e => e.Name.LocalName == localName)?.Value;
    }

    /// <summary>A KMZ archive: a zip whose root KML is doc.kml, or else its first .kml entry.</summary>
    public sealed class KmzFile
    {
        private readonly string kml;

        private KmzFile(string kml)
        {
            this.kml = kml;
        }

        public static KmzFile Open(Stream stream)
        {
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                ZipArchiveEntry entry = archive.Entries.FirstOrDefault(e => string.Equals(e.FullName, "doc.kml", StringComparison.OrdinalIgnoreCase))
                                        ?? archive.Entries.FirstOrDefault(e => e.FullName.EndsWith(".kml", StringComparison.OrdinalIgnoreCase))
                                        ?? throw new InvalidDataException("The KMZ archive holds no KML file.");
                using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
                {
                    return new KmzFile(reader.ReadToEnd());
                }
            }
        }

        public string ReadKml() => kml;
    }

    public sealed class KmlFile
    {
        private const string Namespace = "http://www.opengis.net/kml/2.2";
        private readonly Element root;

        private KmlFile(Element root)
        {
            this.root = root;
        }

        public static KmlFile Create(Element root, bool duplicates) => new KmlFile(root);

        /// <summary>Writes the tree as indented KML 2.2 in UTF-8.</summary>
        public void Save(Stream stream)
        {
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true, CloseOutput = false };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                if (root is Kml kml)
                {
                    writer.WriteStartElement("kml", Namespace);
                    Write(writer, kml.Feature);
                    writer.WriteEndElement();
                }
                else
                {
                    Write(writer, root);
                }

                writer.WriteEndDocument();
            }
        }

        private static void Write(XmlWriter writer, Element element)
        {
            switch (element)
            {
                case null:
                    return;
                case Feature feature:
                    Start(writer, feature is Document ? "Document" : feature is Folder ? "Folder" : "Placemark", feature);
                    Text(writer, "name", feature.Name);
                    Text(writer, "styleUrl", feature.StyleUrl?.OriginalString);
                    foreach (StyleSelector style in feature.Styles)
                    {
                        Write(writer, style);
                    }

                    if (feature is Container container)
                    {
                        foreach (Feature member in container.Features)
                        {
                            Write(writer, member);
                        }
                    }

                    Write(writer, (feature as Placemark)?.Geometry);
                    break;
                case Style style:
                    Start(writer, "Style", style);
                    ColorStyle(writer, "LineStyle", style.Line);
                    ColorStyle(writer, "LabelStyle", style.Label);
                    break;
                case StyleMapCollection map:
                    Start(writer, "StyleMap", map);
                    foreach (Pair pair in map)
                    {
                        Start(writer, "Pair", pair);
                        Text(writer, "key", pair.State);
                        Text(writer, "styleUrl", pair.StyleUrl?.OriginalString);
                        Write(writer, pair.Selector);
                        writer.WriteEndElement();
                    }

                    break;
                case Dom.Point point:
                    Start(writer, "Point", point);
                    Coordinates(writer, point.Coordinate == null ? new Vector[0] : new[] { point.Coordinate });
                    break;
                case LineString line:
                    Start(writer, "LineString", line);
                    Coordinates(writer, line.Coordinates);
                    break;
                case LinearRing ring:
                    Start(writer, "LinearRing", ring);
                    Coordinates(writer, ring.Coordinates);
                    break;
                case Polygon polygon:
                    Start(writer, "Polygon", polygon);
                    if (polygon.OuterBoundary != null)
                    {
                        writer.WriteStartElement("outerBoundaryIs", Namespace);
                        Write(writer, polygon.OuterBoundary.LinearRing);
                        writer.WriteEndElement();
                    }

                    foreach (InnerBoundary inner in polygon.InnerBoundary)
                    {
                        writer.WriteStartElement("innerBoundaryIs", Namespace);
                        Write(writer, inner.LinearRing);
                        writer.WriteEndElement();
                    }

                    break;
                case MultipleGeometry multiple:
                    Start(writer, "MultiGeometry", multiple);
                    foreach (Geometry part in multiple.Geometry)
                    {
                        Write(writer, part);
                    }

                    break;
                default:
                    return;
            }

            writer.WriteEndElement();
        }

        private static void Start(XmlWriter writer, string name, KmlObject item)
        {
            writer.WriteStartElement(name, Namespace);
            if (!string.IsNullOrEmpty(item.Id))
            {
                writer.WriteAttributeString("id", item.Id);
            }
        }

        private static void Text(XmlWriter writer, string name, string value)
        {
            if (value != null)
            {
                writer.WriteElementString(name, Namespace, value);
            }
        }

        private static void ColorStyle(XmlWriter writer, string name, ColorStyle style)
        {
            if (style == null)
            {
                return;
            }

            Start(writer, name, style);
            Text(writer, "color", style.Color?.ToString());
            writer.WriteEndElement();
        }

        private static void Coordinates(XmlWriter writer, IEnumerable<Vector> points)
        {
            if (points == null)
            {
                return;
            }

            writer.WriteElementString("coordinates", Namespace, string.Join(" ", points.Select(p =>
                string.Join(",", new[] { p.Longitude, p.Latitude }.Concat(p.Altitude.HasValue ? new[] { p.Altitude.Value } : new double[0])
                    .Select(v => v.ToString("R", CultureInfo.InvariantCulture))))));
        }
    }
}
