// Stand-in for OSGeo.OSR (GDAL's spatial reference bindings): the module functions, the CRS list
// read from the EPSG table, areas of use and the enumerations DorveTo names. Own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OSGeo.OSR
{
    public enum AxisOrientation
    {
        OAO_Other = 0,
        OAO_North = 1,
        OAO_South = 2,
        OAO_East = 3,
        OAO_West = 4,
        OAO_Up = 5,
        OAO_Down = 6,
    }

    public enum AxisMappingStrategy
    {
        OAMS_TRADITIONAL_GIS_ORDER = 0,
        OAMS_AUTHORITY_COMPLIANT = 1,
        OAMS_CUSTOM = 2,
    }

    public static class Osr
    {
        private static string[] projSearchPaths = new string[0];

        /// <summary>Kept only: this stand-in never fetches grids, so no host is ever reached.</summary>
        private static bool projNetworkEnabled;

        public static void SetPROJSearchPath(string utf8_path)
        {
            projSearchPaths = new[] { utf8_path };
        }

        public static void SetPROJEnableNetwork(bool enabled)
        {
            projNetworkEnabled = enabled;
        }

        /// <summary>Every system of the stand-in's EPSG table; other authorities give an empty list.</summary>
        public static CRSInfoList GetCRSInfoListFromDatabase(string authName, out int count)
        {
            var list = new List<CRSInfo>();
            if (string.Equals(authName, "EPSG", StringComparison.OrdinalIgnoreCase))
            {
                list.AddRange(EpsgTable.Codes.Select(code => new CRSInfo("EPSG", code.ToString(), EpsgTable.GetName(code))));
            }

            count = list.Count;
            return new CRSInfoList(list);
        }
    }

    public sealed class CRSInfo
    {
        internal CRSInfo(string authName, string code, string name)
        {
            auth_name = authName;
            this.code = code;
            this.name = name;
        }

        internal string auth_name { get; }

        public string code { get; }

        public string name { get; }
    }

    public sealed class CRSInfoList : IDisposable
    {
        private readonly List<CRSInfo> items;

        internal CRSInfoList(List<CRSInfo> items)
        {
            this.items = items;
        }

        public CRSInfo this[int index] => items[index];

        public void Dispose()
        {
        }
    }

    public sealed class AreaOfUse
    {
        internal AreaOfUse(double west, double south, double east, double north, string name)
        {
            west_lon_degree = west;
            south_lat_degree = south;
            east_lon_degree = east;
            north_lat_degree = north;
            this.name = name;
        }

        public double west_lon_degree { get; }

        public double south_lat_degree { get; }

        public double east_lon_degree { get; }

        public double north_lat_degree { get; }

        public string name { get; }
    }

    public sealed class CoordinateTransformationOptions : IDisposable
    {
        /// <summary>Whether an approximate (ballpark) operation may be used; ProjNET's are all exact for the
        /// table's systems, so the flag changes nothing here.</summary>
        internal bool BallparkAllowed = true;

        public bool SetBallparkAllowed(bool allowBallpark)
        {
            BallparkAllowed = allowBallpark;
            return true;
        }

        public void Dispose()
        {
        }
    }
}
