// Stand-in for OSGeo.GDAL.Dataset (GDAL's raster dataset): a GeoTIFF held in memory, band by band,
// with its geotransform, projection and metadata; written back on FlushCache/Dispose when opened for
// update or newly made. Own code, written from DorveTo's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OSGeo.GDAL
{
    public class Dataset : IDisposable
    {
        internal readonly string Path;
        internal readonly Access Access;
        internal readonly int Width;
        internal readonly int Height;
        internal readonly List<Band> Bands = new List<Band>();
        internal double[] Transform = { 0, 1, 0, 0, 0, 1 };
        internal string Projection = string.Empty;
        internal readonly Dictionary<string, string> Metadata = new Dictionary<string, string>();
        internal bool Dirty;

        /// <summary>Reads the cells of a dataset opened from a file, once, when first needed.</summary>
        internal Action<Dataset> Loader;

        internal Dataset(string path, Access access, int width, int height)
        {
            Path = path;
            Access = access;
            Width = width;
            Height = height;
        }

        public int RasterXSize => Width;

        public int RasterYSize => Height;

        public int RasterCount => Bands.Count;

        /// <summary>Band <paramref name="nBand"/>, counted from 1; null when there is none.</summary>
        public Band GetRasterBand(int nBand) => nBand >= 1 && nBand <= Bands.Count ? Bands[nBand - 1] : null;

        public void GetGeoTransform(double[] argout)
        {
            Array.Copy(Transform, argout, 6);
        }

        public int SetGeoTransform(double[] argin)
        {
            Transform = (double[])argin.Clone();
            MarkChanged();
            return 0;
        }

        public string GetProjection() => Projection;

        /// <summary>Accepts WKT or "EPSG:n"; an empty string clears the projection.</summary>
        public int SetProjection(string prj)
        {
            Projection = string.IsNullOrEmpty(prj) ? string.Empty : OSR.SpatialReference.FromDefinition(prj).ToString();
            MarkChanged();
            return 0;
        }

        public OSR.SpatialReference GetSpatialRef()
        {
            if (string.IsNullOrEmpty(Projection))
            {
                return null;
            }

            var reference = new OSR.SpatialReference(Projection);
            reference.SetAxisMappingStrategy(OSR.AxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER);
            return reference;
        }

        public string GetMetadataItem(string pszName, string pszDomain) =>
            string.IsNullOrEmpty(pszDomain) && Metadata.TryGetValue(pszName, out string value) ? value : null;

        public void FlushCache()
        {
            if (Dirty && Access == Access.GA_Update)
            {
                GeoTiff.Write(this);
                Dirty = false;
            }
        }

        public void Dispose()
        {
            FlushCache();
        }

        public int ReadRaster(int xOff, int yOff, int xSize, int ySize, float[] buffer, int buf_xSize, int buf_ySize, int bandCount, int[] bandMap,
            int pixelSpace, int lineSpace, int bandSpace, RasterIOExtraArg extraArg) =>
            Read(xOff, yOff, xSize, ySize, buf_xSize, buf_ySize, bandCount, bandMap, extraArg, sizeof(float), pixelSpace, lineSpace, bandSpace,
                (i, v) => buffer[i] = (float)v);

        public int ReadRaster(int xOff, int yOff, int xSize, int ySize, byte[] buffer, int buf_xSize, int buf_ySize, int bandCount, int[] bandMap,
            int pixelSpace, int lineSpace, int bandSpace, RasterIOExtraArg extraArg) =>
            Read(xOff, yOff, xSize, ySize, buf_xSize, buf_ySize, bandCount, bandMap, extraArg, sizeof(byte), pixelSpace, lineSpace, bandSpace,
                (i, v) => buffer[i] = (byte)Band.Clamp(v, DataType.GDT_Byte));

        /// <summary>Reads a window of several bands into a band-after-band buffer; spacings are in bytes, 0 meaning packed.</summary>
        private int Read(int xOff, int yOff, int xSize, int ySize, int bufX, int bufY, int bandCount, int[] bandMap, RasterIOExtraArg extra,
            int size, int pixelSpace, int lineSpace, int bandSpace, Action<int, double> store)
        {
            int pixelStep = pixelSpace == 0 ? 1 : pixelSpace / size;
            int lineStep = lineSpace == 0 ? bufX * pixelStep : lineSpace / size;
            int bandStep = bandSpace == 0 ? lineStep * bufY : bandSpace / size;
            bool fractional = extra != null && extra.bFloatingPointWindowValidity != 0;
            bool interpolate = extra != null && extra.eResampleAlg != RIOResampleAlg.GRIORA_NearestNeighbour;
            for (int b = 0; b < bandCount; b++)
            {
                Band band = GetRasterBand(bandMap == null ? b + 1 : bandMap[b]) ?? throw new ApplicationException("Illegal band number");
                double[] values = fractional
                    ? band.ReadWindow(extra.dfXOff, extra.dfYOff, extra.dfXSize, extra.dfYSize, bufX, bufY, interpolate)
                    : band.ReadWindow(xOff, yOff, xSize, ySize, bufX, bufY, interpolate);
                for (int row = 0; row < bufY; row++)
                {
                    for (int column = 0; column < bufX; column++)
                    {
                        store(b * bandStep + row * lineStep + column * pixelStep, values[row * bufX + column]);
                    }
                }
            }

            return 0;
        }

        internal void Load()
        {
            Action<Dataset> loader = Loader;
            if (loader != null)
            {
                Loader = null;
                loader(this);
            }
        }

        internal void MarkChanged()
        {
            if (Access != Access.GA_Update)
            {
                throw new ApplicationException("Attempt to write to a read-only dataset: " + Path);
            }

            Dirty = true;
        }

        /// <summary>A new dataset of the same size and bands, nothing copied but the layout.</summary>
        internal static Dataset CreateLike(string path, int width, int height, IEnumerable<Band> layout)
        {
            var result = new Dataset(path, Access.GA_Update, width, height) { Dirty = true };
            foreach (Band band in layout)
            {
                result.Bands.Add(new Band(result, band.DataType, band.ColorInterpretation));
            }

            return result;
        }

        /// <summary>The georeferenced position of pixel coordinates (column, row).</summary>
        internal void ToWorld(double column, double row, out double x, out double y)
        {
            x = Transform[0] + column * Transform[1] + row * Transform[2];
            y = Transform[3] + column * Transform[4] + row * Transform[5];
        }

        /// <summary>The pixel coordinates of a georeferenced position; false for a singular transform.</summary>
        internal bool ToPixel(double x, double y, out double column, out double row)
        {
            double determinant = Transform[1] * Transform[5] - Transform[2] * Transform[4];
            column = row = double.NaN;
            if (determinant == 0)
            {
                return false;
            }

            double dx = x - Transform[0];
            double dy = y - Transform[3];
            column = (dx * Transform[5] - dy * Transform[2]) / determinant;
            row = (dy * Transform[1] - dx * Transform[4]) / determinant;
            return true;
        }
    }
}
