// Stand-in for OSGeo.OSR.SpatialReference (GDAL's spatial reference): a coordinate system held as
// a WKT1 tree, built from WKT, from "EPSG:code[+code]" or from the stand-in's EPSG table, and asked
// about its kind, names, units, axes and authority. Own code, written from DorveTo's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OSGeo.OSR
{
    public class SpatialReference : IDisposable
    {
        private static readonly string[] HorizontalKinds = { "PROJCS", "GEOGCS", "GEOCCS", "LOCAL_CS" };

        internal WktNode Root;

        internal AxisMappingStrategy Strategy = AxisMappingStrategy.OAMS_AUTHORITY_COMPLIANT;

        /// <summary>An empty string gives an empty reference; anything else must be WKT1 or "EPSG:n[+v]".</summary>
        public SpatialReference(string wkt)
        {
            if (!string.IsNullOrEmpty(wkt))
            {
                Root = FromDefinition(wkt);
            }
        }

        internal static WktNode FromDefinition(string definition)
        {
            string text = definition.Trim();
            if (text.StartsWith("EPSG:", StringComparison.OrdinalIgnoreCase))
            {
                string[] codes = text.Substring(5).Split('+');
                WktNode horizontal = FromCode(ParseCode(codes[0]));
                if (codes.Length == 1)
                {
                    return horizontal;
                }

                WktNode vertical = FromCode(ParseCode(codes[1]));
                return Compound(horizontal, vertical);
            }

            WktNode node;
            try
            {
                node = WktNode.Parse(text);
            }
            catch (FormatException e)
            {
                throw new ApplicationException("OGR Error: Corrupt data", e);
            }

            if (!(HorizontalKinds.Any(node.Is) || node.Is("VERT_CS") || node.Is("COMPD_CS")) || node.Children.Count == 0)
            {
                throw new ApplicationException("OGR Error: Corrupt data");
            }

            return node;
        }

        private static int ParseCode(string code) =>
            int.TryParse(code, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
                ? value
                : throw new ApplicationException("OGR Error: Corrupt data");

        private static WktNode FromCode(int code)
        {
            string wkt = EpsgTable.GetWkt(code);
            if (wkt == null)
            {
                throw new ApplicationException("PROJ: proj_create_from_database: crs not found: EPSG:" + code);
            }

            return WktNode.Parse(wkt);
        }

        private static WktNode Compound(WktNode horizontal, WktNode vertical) =>
            new WktNode("COMPD_CS", false, WktNode.Leaf(horizontal.ChildValue(0) + " + " + vertical.ChildValue(0)), horizontal, vertical);

        public int ImportFromEPSG(int arg)
        {
            Root = FromCode(arg);
            return 0;
        }

        public int SetWellKnownGeogCS(string name)
        {
            string key = (name ?? string.Empty).Replace(" ", string.Empty).ToUpperInvariant();
            if (key != "WGS84" && key != "EPSG:4326")
            {
                throw new ApplicationException("OGR Error: Unsupported SRS: " + name);
            }

            Root = FromCode(4326);
            return 0;
        }

        /// <summary>Turns the geographic system held (WGS 84 when empty) into its UTM zone.</summary>
        public int SetUTM(int zone, int north)
        {
            if (zone < 1 || zone > 60)
            {
                throw new ApplicationException("OGR Error: Failure: UTM zone " + zone);
            }

            WktNode geographic = Horizontal()?.Find("GEOGCS") ?? FromCode(4326);
            string name = string.Format(CultureInfo.InvariantCulture, "UTM Zone {0}, {1} Hemisphere", zone, north != 0 ? "Northern" : "Southern");
            Root = WktNode.Parse(EpsgTable.Utm(zone, north != 0, geographic.ToString(), name, null));
            return 0;
        }

        public int SetAxisMappingStrategy(AxisMappingStrategy strategy)
        {
            Strategy = strategy;
            return 0;
        }

        public AxisMappingStrategy GetAxisMappingStrategy() => Strategy;

        /// <summary>Adds an ellipsoidal height axis; the system then has no EPSG code but 4326's (4979).</summary>
        public int PromoteTo3D(string name)
        {
            WktNode horizontal = Horizontal();
            if (horizontal == null || horizontal.Is("GEOCCS") || Root.Is("COMPD_CS") || Axes(horizontal).Count >= 3)
            {
                return 0;
            }

            if (!horizontal.All("AXIS").Any())
            {
                foreach (AxisOrientation axis in Axes(horizontal))
                {
                    horizontal.Children.Add(new WktNode("AXIS", false, WktNode.Leaf(axis.ToString().Substring(4)), new WktNode(axis.ToString().Substring(4).ToUpperInvariant())));
                }
            }

            horizontal.Children.Add(new WktNode("AXIS", false, WktNode.Leaf("Ellipsoidal height"), new WktNode("UP")));
            bool wgs84 = GetAuthorityCode(null) == "4326";
            horizontal.Children.RemoveAll(c => c.Is("AUTHORITY"));
            if (wgs84)
            {
                horizontal.Children.Add(new WktNode("AUTHORITY", false, WktNode.Leaf("EPSG"), WktNode.Leaf("4979")));
            }

            if (name != null)
            {
                horizontal.Children[0] = WktNode.Leaf(name);
            }

            return 0;
        }

        /// <summary>Makes the system compound with a vertical part of the given names (datum type 2005: geoid).</summary>
        public int SetVertCS(string VertCSName, string VertDatumName, int VertDatumType)
        {
            var vertical = new WktNode("VERT_CS", false, WktNode.Leaf(VertCSName ?? "unnamed"),
                new WktNode("VERT_DATUM", false, WktNode.Leaf(VertDatumName ?? "unnamed"), new WktNode(VertDatumType.ToString(CultureInfo.InvariantCulture))),
                new WktNode("UNIT", false, WktNode.Leaf("metre"), new WktNode("1")),
                new WktNode("AXIS", false, WktNode.Leaf("Gravity-related height"), new WktNode("UP")));
            WktNode horizontal = Horizontal();
            Root = horizontal == null ? vertical : Compound(horizontal, vertical);
            return 0;
        }

        /// <summary>Adds the EPSG code of a WGS 84 geographic or WGS 84 UTM system that carries none;
        /// other definitions are left as they are and 7 (unsupported) is returned.</summary>
        public int AutoIdentifyEPSG()
        {
            if (Root == null)
            {
                return 7;
            }

            if (Root.Child("AUTHORITY") != null)
            {
                return 0;
            }

            int? code = Identify(Root);
            if (code == null)
            {
                return 7;
            }

            Root.Children.Add(new WktNode("AUTHORITY", false, WktNode.Leaf("EPSG"), WktNode.Leaf(code.Value.ToString(CultureInfo.InvariantCulture))));
            return 0;
        }

        private static int? Identify(WktNode node)
        {
            if (node.Is("GEOGCS"))
            {
                return IsWgs84(node) && node.All("AXIS").Count() <= 2 ? 4326 : (int?)null;
            }

            if (!node.Is("PROJCS") || node.Child("GEOGCS") is not WktNode geographic || !IsWgs84(geographic))
            {
                return null;
            }

            string projection = Normalize(node.Child("PROJECTION")?.ChildValue(0));
            double centralMeridian = Parameter(node, "central_meridian");
            double falseNorthing = Parameter(node, "false_northing");
            double zone = (centralMeridian + 183) / 6;
            bool utm = projection == "TRANSVERSEMERCATOR"
                       && Parameter(node, "latitude_of_origin") == 0
                       && Math.Abs(Parameter(node, "scale_factor") - 0.9996) < 1e-9
                       && Parameter(node, "false_easting") == 500000
                       && (falseNorthing == 0 || falseNorthing == 10000000)
                       && zone == Math.Floor(zone) && zone >= 1 && zone <= 60
                       && Math.Abs(node.Child("UNIT")?.ChildNumber(1) - 1 ?? 1) < 1e-12;
            return utm ? (falseNorthing == 0 ? 32600 : 32700) + (int)zone : (int?)null;
        }

        private static bool IsWgs84(WktNode geographic)
        {
            WktNode datum = geographic.Child("DATUM");
            WktNode spheroid = datum?.Child("SPHEROID");
            if (datum == null || spheroid == null)
            {
                return false;
            }

            string name = Normalize(datum.ChildValue(0));
            bool named = name == "WGS1984" || name == "DWGS1984" || name == "WGS84" || name == "WORLDGEODETICSYSTEM1984";
            bool shaped = spheroid.ChildNumber(1) == 6378137 && Math.Abs(spheroid.ChildNumber(2) - 298.257223563) < 1e-6;
            bool shifted = datum.Child("TOWGS84")?.Children.Any(c => c.Value != "0") == true;
            double degree = geographic.Child("UNIT")?.ChildNumber(1) ?? Math.PI / 180;
            return (named || shaped) && !shifted && Math.Abs(degree - Math.PI / 180) < 1e-12;
        }

        private static double Parameter(WktNode projected, string name) =>
            projected.All("PARAMETER").FirstOrDefault(p => string.Equals(p.ChildValue(0), name, StringComparison.OrdinalIgnoreCase))?.ChildNumber(1) ?? double.NaN;

        private static string Normalize(string name) =>
            new string((name ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();

        public int ExportToWkt(out string argout, string[] options)
        {
            argout = Root?.ToString() ?? string.Empty;
            return 0;
        }

        public string GetName() => Root?.ChildValue(0);

        public int IsCompound() => Root?.Is("COMPD_CS") == true ? 1 : 0;

        public int IsProjected() => Horizontal()?.Is("PROJCS") == true ? 1 : 0;

        public int IsGeographic() => Horizontal()?.Is("GEOGCS") == true ? 1 : 0;

        public int IsGeocentric() => Root?.Is("GEOCCS") == true ? 1 : 0;

        public int IsLocal() => Root?.Is("LOCAL_CS") == true ? 1 : 0;

        public int IsVertical() => Vertical() != null ? 1 : 0;

        /// <summary>Value of child <paramref name="iChild"/> of the node at a "A|B" path, the first
        /// part found anywhere and each next part among the children; null when absent.</summary>
        public string GetAttrValue(string name, int child)
        {
            string[] parts = name.Split('|');
            WktNode node = Root?.Find(parts[0]);
            for (int i = 1; i < parts.Length && node != null; i++)
            {
                node = node.Child(parts[i]);
            }

            return node?.ChildValue(child);
        }

        public string GetAuthorityName(string target_key) => Target(target_key)?.Child("AUTHORITY")?.ChildValue(0);

        public string GetAuthorityCode(string target_key) => Target(target_key)?.Child("AUTHORITY")?.ChildValue(1);

        public string GetLinearUnitsName()
        {
            foreach (string kind in new[] { "PROJCS", "LOCAL_CS", "GEOCCS", "VERT_CS" })
            {
                if (Root?.Find(kind)?.Child("UNIT") is WktNode unit)
                {
                    return unit.ChildValue(0);
                }
            }

            return "unknown";
        }

        public AxisOrientation GetAxisOrientation(string target_key, int iAxis)
        {
            List<AxisOrientation> axes = target_key == null ? AllAxes() : Axes(Target(target_key));
            return iAxis >= 0 && iAxis < axes.Count ? axes[iAxis] : AxisOrientation.OAO_Other;
        }

        /// <summary>Area of a system of the EPSG table; null for any other.</summary>
        public AreaOfUse GetAreaOfUse() =>
            GetAuthorityName(null) == "EPSG" && int.TryParse(GetAuthorityCode(null), out int code) ? EpsgTable.GetArea(code) : null;

        public void Dispose()
        {
        }

        internal WktNode Horizontal() =>
            Root == null ? null : Root.Is("COMPD_CS") ? Root.Children.FirstOrDefault(c => HorizontalKinds.Any(c.Is)) : HorizontalKinds.Any(Root.Is) ? Root : null;

        internal WktNode Vertical() => Root?.Find("VERT_CS");

        internal List<AxisOrientation> AllAxes()
        {
            var axes = new List<AxisOrientation>();
            if (Horizontal() is WktNode horizontal)
            {
                axes.AddRange(Axes(horizontal));
            }

            if (Vertical() is WktNode vertical)
            {
                axes.AddRange(Axes(vertical));
            }

            return axes;
        }

        private WktNode Target(string key) => key == null ? Root : Root?.Find(key);

        private static List<AxisOrientation> Axes(WktNode node)
        {
            if (node == null)
            {
                return new List<AxisOrientation>();
            }

            List<AxisOrientation> declared = node.All("AXIS").Select(a => ParseOrientation(a.ChildValue(1))).ToList();
            if (declared.Count > 0)
            {
                return declared;
            }

            // WKT1 defaults: longitude/easting first.
            if (node.Is("GEOCCS"))
            {
                return new List<AxisOrientation> { AxisOrientation.OAO_Other, AxisOrientation.OAO_Other, AxisOrientation.OAO_North };
            }

            return node.Is("VERT_CS")
                ? new List<AxisOrientation> { AxisOrientation.OAO_Up }
                : new List<AxisOrientation> { AxisOrientation.OAO_East, AxisOrientation.OAO_North };
        }

        private static AxisOrientation ParseOrientation(string text)
        {
            switch ((text ?? string.Empty).ToUpperInvariant())
            {
                case "NORTH": return AxisOrientation.OAO_North;
                case "SOUTH": return AxisOrientation.OAO_South;
                case "EAST": return AxisOrientation.OAO_East;
                case "WEST": return AxisOrientation.OAO_West;
                case "UP": return AxisOrientation.OAO_Up;
                case "DOWN": return AxisOrientation.OAO_Down;
                default: return AxisOrientation.OAO_Other;
            }
        }
    }
}
