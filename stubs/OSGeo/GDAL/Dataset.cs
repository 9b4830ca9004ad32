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

        /// <summary>The reduced copies that BuildOverviews made, largest first; kept in memory only.</summary>
        internal readonly List<Dataset> Overviews = new List<Dataset>();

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

        /// <summary>Builds a reduced copy of every band for each factor of <paramref name="overviewlist"/>, by
        /// "NEAREST", "AVERAGE" (mean of the cells that hold data) or "LANCZOS" (windowed sinc, a = 3).
        /// A callback answering 0 stops it with 3 (failure) returned.</summary>
        public int BuildOverviews(string resampling, int[] overviewlist, Gdal.GDALProgressFuncDelegate callback, string callback_data)
        {
            string method = (resampling ?? "NEAREST").ToUpperInvariant();
            if (method != "NEAREST" && method != "AVERAGE" && method != "LANCZOS")
            {
                throw new ApplicationException("Unsupported resampling method: " + resampling);
            }

            Overviews.Clear();
            for (int i = 0; i < overviewlist.Length; i++)
            {
                int width = Math.Max(1, (Width + overviewlist[i] - 1) / overviewlist[i]);
                int height = Math.Max(1, (Height + overviewlist[i] - 1) / overviewlist[i]);
                double fx = (double)Width / width, fy = (double)Height / height;
                Dataset overview = CreateLike(null, width, height, Bands);
                overview.Dirty = false;
                overview.Transform = new[] { Transform[0], Transform[1] * fx, Transform[2] * fy, Transform[3], Transform[4] * fx, Transform[5] * fy };
                for (int b = 0; b < Bands.Count; b++)
                {
                    Band source = Bands[b], target = overview.Bands[b];
                    target.NoData = source.NoData;
                    for (int row = 0; row < height; row++)
                    {
                        for (int column = 0; column < width; column++)
                        {
                            target.Values[(long)row * width + column] = Band.Clamp(Reduce(source, method, column, row, fx, fy), source.DataType);
                        }

                        double done = (i + (b + (row + 1.0) / height) / Bands.Count) / overviewlist.Length;
                        if (callback != null && callback(done, IntPtr.Zero, IntPtr.Zero) == 0)
                        {
                            return 3;
                        }
                    }
                }

                Overviews.Add(overview);
            }

            return 0;
        }

        /// <summary>The value of overview cell (column, row) whose cells are fx by fy source cells.</summary>
        private double Reduce(Band source, string method, int column, int row, double fx, double fy)
        {
            if (method == "NEAREST")
            {
                return source.Sample((column + 0.5) * fx, (row + 0.5) * fy, false) ?? source.NoData ?? 0;
            }

            double centreX = (column + 0.5) * fx - 0.5, centreY = (row + 0.5) * fy - 0.5;
            double reachX = method == "LANCZOS" ? 3 * fx : fx / 2, reachY = method == "LANCZOS" ? 3 * fy : fy / 2;
            double sum = 0, weights = 0;
            for (int y = Math.Max(0, (int)Math.Ceiling(centreY - reachY)); y <= Math.Min(Height - 1, (int)Math.Floor(centreY + reachY)); y++)
            {
                for (int x = Math.Max(0, (int)Math.Ceiling(centreX - reachX)); x <= Math.Min(Width - 1, (int)Math.Floor(centreX + reachX)); x++)
                {
                    double v = source.Values[(long)y * Width + x];
                    double w = method == "LANCZOS" ? Lanczos((x - centreX) / fx) * Lanczos((y - centreY) / fy) : 1;
                    if (source.IsData(v) && w != 0)
                    {
                        sum += w * v;
                        weights += w;
                    }
                }
            }

            return weights != 0 ? sum / weights : source.NoData ?? 0;
        }

        private static double Lanczos(double t) =>
            t == 0 ? 1 : Math.Abs(t) >= 3 ? 0 : 3 * Math.Sin(Math.PI * t) * Math.Sin(Math.PI * t / 3) / (Math.PI * Math.PI * t * t);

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
