// Stand-in for OSGeo.OSR (GDAL's spatial reference bindings): the small EPSG table that takes the
// place of PROJ's database. It holds the systems DorveTo names (4326, 3857), the WGS 84 family
// (4978, 4979, UTM zones 32601-32660 and 32701-32760) and three gravity-related height systems.
// Definitions are the EPSG registry's parameters, written out here as WKT1.
using System.Collections.Generic;
using System.Globalization;

namespace OSGeo.OSR
{
    internal static class EpsgTable
    {
        private const string Wgs84Datum =
            "DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563,AUTHORITY[\"EPSG\",\"7030\"]],AUTHORITY[\"EPSG\",\"6326\"]]," +
            "PRIMEM[\"Greenwich\",0,AUTHORITY[\"EPSG\",\"8901\"]]";

        private const string Degree = "UNIT[\"degree\",0.0174532925199433,AUTHORITY[\"EPSG\",\"9122\"]]";
        private const string Metre = "UNIT[\"metre\",1,AUTHORITY[\"EPSG\",\"9001\"]]";

        private const string Wgs84Geographic =
            "GEOGCS[\"WGS 84\"," + Wgs84Datum + "," + Degree + ",AXIS[\"Latitude\",NORTH],AXIS[\"Longitude\",EAST],AUTHORITY[\"EPSG\",\"4326\"]]";

        /// <summary>WKT of a code, or null when the table lacks it.</summary>
        public static string GetWkt(int code)
        {
            switch (code)
            {
                case 4326:
                    return Wgs84Geographic;
                case 4979:
                    return "GEOGCS[\"WGS 84\"," + Wgs84Datum + "," + Degree +
                           ",AXIS[\"Latitude\",NORTH],AXIS[\"Longitude\",EAST],AXIS[\"Ellipsoidal height\",UP],AUTHORITY[\"EPSG\",\"4979\"]]";
                case 4978:
                    return "GEOCCS[\"WGS 84\"," + Wgs84Datum + "," + Metre +
                           ",AXIS[\"Geocentric X\",OTHER],AXIS[\"Geocentric Y\",OTHER],AXIS[\"Geocentric Z\",NORTH],AUTHORITY[\"EPSG\",\"4978\"]]";
                case 3857:
                    return "PROJCS[\"WGS 84 / Pseudo-Mercator\"," + Wgs84Geographic +
                           ",PROJECTION[\"Popular Visualisation Pseudo Mercator\"],PARAMETER[\"latitude_of_origin\",0],PARAMETER[\"central_meridian\",0]," +
                           "PARAMETER[\"scale_factor\",1],PARAMETER[\"false_easting\",0],PARAMETER[\"false_northing\",0]," + Metre +
                           ",AXIS[\"Easting\",EAST],AXIS[\"Northing\",NORTH],AUTHORITY[\"EPSG\",\"3857\"]]";
                case 5773:
                    return Vertical("EGM96 height", "EGM96 geoid", "5171", code);
                case 3855:
                    return Vertical("EGM2008 height", "EGM2008 geoid", "1027", code);
                case 5703:
                    return Vertical("NAVD88 height", "North American Vertical Datum 1988", "5103", code);
            }

            int zone = code % 100;
            if ((code / 100 == 326 || code / 100 == 327) && zone >= 1 && zone <= 60)
            {
                return Utm(zone, code / 100 == 326, Wgs84Geographic, "WGS 84 / UTM zone " + zone + (code / 100 == 326 ? "N" : "S"), code);
            }

            return null;
        }

        public static IEnumerable<int> Codes
        {
            get
            {
                yield return 3855;
                yield return 3857;
                yield return 4326;
                yield return 4978;
                yield return 4979;
                yield return 5703;
                yield return 5773;
                for (int code = 32601; code <= 32660; code++)
                {
                    yield return code;
                }

                for (int code = 32701; code <= 32760; code++)
                {
                    yield return code;
                }
            }
        }

        /// <summary>West, south, east, north in degrees (-1000 where unknown) and the area's name.</summary>
        public static AreaOfUse GetArea(int code)
        {
            if (GetWkt(code) == null)
            {
                return null;
            }

            int zone = code % 100;
            if (code / 100 == 326 || code / 100 == 327)
            {
                double west = -186 + 6 * zone;
                bool north = code / 100 == 326;
                string name = string.Format(CultureInfo.InvariantCulture, "Between {0} and {1}, {2}.", Longitude(west), Longitude(west + 6),
                    north ? "northern hemisphere between equator and 84°N" : "southern hemisphere between 80°S and equator");
                return new AreaOfUse(west, north ? 0 : -80, west + 6, north ? 84 : 0, name);
            }

            switch (code)
            {
                case 3857:
                    return new AreaOfUse(-180, -85.06, 180, 85.06, "World between 85.06°S and 85.06°N.");
                case 5703:
                    return new AreaOfUse(-1000, -1000, -1000, -1000, "North America.");
                default:
                    return new AreaOfUse(-180, -90, 180, 90, "World.");
            }
        }

        public static string GetName(int code) => GetWkt(code) is string wkt ? WktNode.Parse(wkt).ChildValue(0) : null;

        /// <summary>A transverse Mercator UTM zone on the given geographic system.</summary>
        public static string Utm(int zone, bool north, string geographic, string name, int? code)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "PROJCS[\"{0}\",{1},PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0],PARAMETER[\"central_meridian\",{2}]," +
                "PARAMETER[\"scale_factor\",0.9996],PARAMETER[\"false_easting\",500000],PARAMETER[\"false_northing\",{3}],{4}," +
                "AXIS[\"Easting\",EAST],AXIS[\"Northing\",NORTH]{5}]",
                name, geographic, 6 * zone - 183, north ? 0 : 10000000, Metre, code.HasValue ? ",AUTHORITY[\"EPSG\",\"" + code + "\"]" : string.Empty);
        }

        private static string Vertical(string name, string datum, string datumCode, int code)
        {
            return "VERT_CS[\"" + name + "\",VERT_DATUM[\"" + datum + "\",2005,AUTHORITY[\"EPSG\",\"" + datumCode + "\"]]," + Metre +
                   ",AXIS[\"Gravity-related height\",UP],AUTHORITY[\"EPSG\",\"" + code + "\"]]";
        }

        private static string Longitude(double degrees) =>
            degrees == 0 ? "0°" : string.Format(CultureInfo.InvariantCulture, "{0}°{1}", System.Math.Abs(degrees), degrees < 0 ? "W" : "E");
    }
}
