// Stand-in for OSGeo.OGR (GDAL's vector bindings): the "ESRI Shapefile" driver only, handing on to
// NetTopologySuite.IO.Esri.Shapefile. Any other driver name gives null and any other file opens as
// null, as OGR does for a source no driver can read. Own code, written from DorveTo's calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace OSGeo.OGR
{
    public enum wkbGeometryType
    {
        wkbUnknown = 0,
        wkbPoint = 1,
        wkbLineString = 2,
        wkbPolygon = 3,
        wkbMultiPoint = 4,
        wkbMultiLineString = 5,
        wkbMultiPolygon = 6,
        wkbGeometryCollection = 7,
        wkbPolyhedralSurface = 15,
        wkbLinearRing = 101,
        wkbPolyhedralSurfaceZ = 1015,
        wkbPointM = 2001,
        wkbLineStringM = 2002,
        wkbPolygonM = 2003,
        wkbMultiPointM = 2004,
        wkbMultiLineStringM = 2005,
        wkbMultiPolygonM = 2006,
        wkbGeometryCollectionM = 2007,
        wkbPolyhedralSurfaceM = 2015,
        wkbPointZM = 3001,
        wkbLineStringZM = 3002,
        wkbPolygonZM = 3003,
        wkbMultiPointZM = 3004,
        wkbMultiLineStringZM = 3005,
        wkbMultiPolygonZM = 3006,
        wkbGeometryCollectionZM = 3007,
        wkbPolyhedralSurfaceZM = 3015,
        wkbPoint25D = unchecked((int)0x80000001),
        wkbLineString25D = unchecked((int)0x80000002),
        wkbPolygon25D = unchecked((int)0x80000003),
        wkbMultiPoint25D = unchecked((int)0x80000004),
        wkbMultiLineString25D = unchecked((int)0x80000005),
        wkbMultiPolygon25D = unchecked((int)0x80000006),
        wkbGeometryCollection25D = unchecked((int)0x80000007),
    }

    public enum FieldType
    {
        OFTInteger = 0,
        OFTReal = 2,
        OFTString = 4,
    }

    public static class Ogr
    {
        internal const string ShapefileDriverName = "ESRI Shapefile";

        public static Driver GetDriverByName(string name) =>
            string.Equals(name, ShapefileDriverName, StringComparison.OrdinalIgnoreCase) ? new Driver() : null;

        /// <summary>A .shp file, or a folder of them, opens as a data source; anything else gives null.</summary>
        public static DataSource Open(string utf8_path, int update) => new Driver().Open(utf8_path, update);
    }

    public class Driver
    {
        internal Driver()
        {
        }

        public DataSource Open(string utf8_path, int update)
        {
            if (File.Exists(utf8_path) && string.Equals(Path.GetExtension(utf8_path), ".shp", StringComparison.OrdinalIgnoreCase))
            {
                return new DataSource(Path.GetDirectoryName(utf8_path), new List<Layer> { ShapefileIO.Read(utf8_path) });
            }

            if (Directory.Exists(utf8_path))
            {
                var layers = new List<Layer>();
                foreach (string file in Directory.GetFiles(utf8_path, "*.shp"))
                {
                    layers.Add(ShapefileIO.Read(file));
                }

                return layers.Count > 0 ? new DataSource(utf8_path, layers) : null;
            }

            return null;
        }

        /// <summary>A data source in a folder (made if missing); each layer created becomes name.shp there.</summary>
        public DataSource CreateDataSource(string utf8_path, string[] options)
        {
            Directory.CreateDirectory(utf8_path);
            return new DataSource(utf8_path, new List<Layer>());
        }
    }

    public class DataSource : IDisposable
    {
        private readonly string folder;
        private readonly List<Layer> layers;

        internal DataSource(string folder, List<Layer> layers)
        {
            this.folder = folder;
            this.layers = layers;
        }

        public int GetLayerCount() => layers.Count;

        public Layer GetLayerByIndex(int index) => index >= 0 && index < layers.Count ? layers[index] : null;

        /// <summary>Options read: SHPT=POINT|ARC|POLYGON|MULTIPOINT with Z or M (else the geometry type decides), and ENCODING.</summary>
        public Layer CreateLayer(string name, OSR.SpatialReference srs, wkbGeometryType geom_type, string[] options)
        {
            var layer = new Layer(name, srs, geom_type, Path.Combine(folder, name + ".shp"), options ?? new string[0]);
            layers.Add(layer);
            return layer;
        }

        /// <summary>Writes the layers created here to their files.</summary>
        public void Dispose()
        {
            foreach (Layer layer in layers)
            {
                if (layer.OutputPath != null)
                {
                    ShapefileIO.Write(layer);
                    layer.OutputPath = null;
                }
            }
        }
    }
}
