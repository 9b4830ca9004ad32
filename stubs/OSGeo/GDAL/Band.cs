// Stand-in for OSGeo.GDAL.Band (GDAL's raster band): the cells of one band in memory, with its
// no-data value, metadata and statistics. Own code, written from DorveTo's calls.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace OSGeo.GDAL
{
    public class Band
    {
        private readonly Dataset owner;
        private Cells cells;
        internal readonly Dictionary<string, string> Metadata = new Dictionary<string, string>();
        internal double? NoData;
        internal ColorInterp ColorInterpretation;

        internal Band(Dataset owner, DataType type, ColorInterp interpretation)
        {
            this.owner = owner;
            DataType = type;
            ColorInterpretation = interpretation;
        }

        /// <summary>The cells, row after row; a file's are read when first asked for.</summary>
        internal Cells Values
        {
            get
            {
                owner.Load();
                return cells ?? (cells = new Cells(DataType, (long)owner.Width * owner.Height));
            }
        }

        public DataType DataType { get; }

        internal Dataset Owner => owner;

        public ColorInterp GetColorInterpretation() => ColorInterpretation;

        public void GetNoDataValue(out double val, out int hasval)
        {
            val = NoData ?? -1e10;
            hasval = NoData.HasValue ? 1 : 0;
        }

        public int SetNoDataValue(double d)
        {
            NoData = d;
            owner.MarkChanged();
            return 0;
        }

        public void GetMinimum(out double val, out int hasval) => Statistic("STATISTICS_MINIMUM", out val, out hasval);

        public void GetMaximum(out double val, out int hasval) => Statistic("STATISTICS_MAXIMUM", out val, out hasval);

        public int SetMetadataItem(string pszName, string pszValue, string pszDomain)
        {
            Metadata[pszName] = pszValue;
            owner.MarkChanged();
            return 0;
        }

        /// <summary>Minimum, maximum, mean and standard deviation of the cells that hold data, kept as the
        /// band's STATISTICS_* metadata. A callback answering 0 stops it with 3 (failure) returned.</summary>
        public int ComputeStatistics(bool approx_ok, out double min, out double max, out double mean, out double stddev,
            Gdal.GDALProgressFuncDelegate callback, string callback_data)
        {
            min = max = mean = stddev = 0;
            double sum = 0, squares = 0;
            long count = 0;
            double low = double.MaxValue, high = double.MinValue;
            for (int row = 0; row < owner.Height; row++)
            {
                for (int column = 0; column < owner.Width; column++)
                {
                    double v = Values[(long)row * owner.Width + column];
                    if (!IsData(v))
                    {
                        continue;
                    }

                    low = Math.Min(low, v);
                    high = Math.Max(high, v);
                    sum += v;
                    squares += v * v;
                    count++;
                }

                if (callback != null && callback((row + 1.0) / owner.Height, IntPtr.Zero, IntPtr.Zero) == 0)
                {
                    return 3;
                }
            }

            if (count == 0)
            {
                throw new ApplicationException("Failed to compute statistics, no valid pixels found in sampling.");
            }

            min = low;
            max = high;
            mean = sum / count;
            stddev = Math.Sqrt(Math.Max(0, squares / count - mean * mean));
            Metadata["STATISTICS_MINIMUM"] = Format(min);
            Metadata["STATISTICS_MAXIMUM"] = Format(max);
            Metadata["STATISTICS_MEAN"] = Format(mean);
            Metadata["STATISTICS_STDDEV"] = Format(stddev);
            if (owner.Access == Access.GA_Update)
            {
                owner.Dirty = true;
            }

            return 0;
        }

        public int WriteRaster(int xOff, int yOff, int xSize, int ySize, byte[] buffer, int buf_xSize, int buf_ySize, int pixelSpace, int lineSpace) =>
            Write(xOff, yOff, xSize, ySize, buf_xSize, buf_ySize, pixelSpace, lineSpace, sizeof(byte), i => buffer[i]);

        public int WriteRaster(int xOff, int yOff, int xSize, int ySize, float[] buffer, int buf_xSize, int buf_ySize, int pixelSpace, int lineSpace) =>
            Write(xOff, yOff, xSize, ySize, buf_xSize, buf_ySize, pixelSpace, lineSpace, sizeof(float), i => buffer[i]);

        /// <summary>Writes a buffer into a window, the buffer stretched (nearest cell) when sizes differ.</summary>
        private int Write(int xOff, int yOff, int xSize, int ySize, int bufX, int bufY, int pixelSpace, int lineSpace, int size, Func<int, double> load)
        {
            CheckWindow(xOff, yOff, xSize, ySize);
            owner.MarkChanged();
            int pixelStep = pixelSpace == 0 ? 1 : pixelSpace / size;
            int lineStep = lineSpace == 0 ? bufX * pixelStep : lineSpace / size;
            for (int row = 0; row < ySize; row++)
            {
                int sourceRow = (int)((row + 0.5) * bufY / ySize);
                for (int column = 0; column < xSize; column++)
                {
                    int sourceColumn = (int)((column + 0.5) * bufX / xSize);
                    Values[(long)(yOff + row) * owner.Width + xOff + column] = Clamp(load(sourceRow * lineStep + sourceColumn * pixelStep), DataType);
                }
            }

            return 0;
        }

        /// <summary>Samples a (possibly fractional) window into a bufX by bufY grid, row by row from the top.</summary>
        internal double[] ReadWindow(double xOff, double yOff, double xSize, double ySize, int bufX, int bufY, bool interpolate)
        {
            CheckWindow(xOff, yOff, xSize, ySize);
            var result = new double[bufX * bufY];
            for (int row = 0; row < bufY; row++)
            {
                double y = yOff + (row + 0.5) * ySize / bufY;
                for (int column = 0; column < bufX; column++)
                {
                    result[row * bufX + column] = Sample(xOff + (column + 0.5) * xSize / bufX, y, interpolate) ?? NoData ?? 0;
                }
            }

            return result;
        }

        /// <summary>The value at pixel coordinates (x, y), or null outside the band or on no-data.
        /// Bilinear interpolation falls back to the nearest cell next to no-data.</summary>
        internal double? Sample(double x, double y, bool interpolate)
        {
            if (x < 0 || y < 0 || x > owner.Width || y > owner.Height || double.IsNaN(x) || double.IsNaN(y))
            {
                return null;
            }

            int nearestColumn = Math.Min((int)x, owner.Width - 1);
            int nearestRow = Math.Min((int)y, owner.Height - 1);
            double nearest = Values[(long)nearestRow * owner.Width + nearestColumn];
            if (!interpolate)
            {
                return IsData(nearest) ? nearest : (double?)null;
            }

            double fx = Math.Max(0, Math.Min(owner.Width - 1, x - 0.5));
            double fy = Math.Max(0, Math.Min(owner.Height - 1, y - 0.5));
            int x0 = (int)fx, y0 = (int)fy;
            int x1 = Math.Min(x0 + 1, owner.Width - 1), y1 = Math.Min(y0 + 1, owner.Height - 1);
            double tx = fx - x0, ty = fy - y0;
            double a = Values[(long)y0 * owner.Width + x0], b = Values[(long)y0 * owner.Width + x1];
            double c = Values[(long)y1 * owner.Width + x0], d = Values[(long)y1 * owner.Width + x1];
            if (!IsData(a) || !IsData(b) || !IsData(c) || !IsData(d))
            {
                return IsData(nearest) ? nearest : (double?)null;
            }

            double value = (a * (1 - tx) + b * tx) * (1 - ty) + (c * (1 - tx) + d * tx) * ty;
            return DataType == DataType.GDT_Float32 || DataType == DataType.GDT_Float64 ? value : Math.Round(value);
        }

        internal bool IsData(double v) => !double.IsNaN(v) && (!NoData.HasValue || v != NoData.Value);

        internal static double Clamp(double v, DataType type)
        {
            switch (type)
            {
                case DataType.GDT_Byte: return Limit(v, 0, byte.MaxValue);
                case DataType.GDT_Int8: return Limit(v, sbyte.MinValue, sbyte.MaxValue);
                case DataType.GDT_UInt16: return Limit(v, 0, ushort.MaxValue);
                case DataType.GDT_Int16: return Limit(v, short.MinValue, short.MaxValue);
                case DataType.GDT_UInt32: return Limit(v, 0, uint.MaxValue);
                case DataType.GDT_Int32: return Limit(v, int.MinValue, int.MaxValue);
                case DataType.GDT_Float32: return (float)v;
                default: return v;
            }
        }

        private static double Limit(double v, double low, double high) => double.IsNaN(v) ? 0 : Math.Max(low, Math.Min(high, Math.Round(v)));

        internal static string Format(double v) => v.ToString("R", CultureInfo.InvariantCulture);

        private void Statistic(string key, out double val, out int hasval)
        {
            val = 0;
            hasval = Metadata.TryGetValue(key, out string text) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out val) ? 1 : 0;
        }

        private void CheckWindow(double xOff, double yOff, double xSize, double ySize)
        {
            if (xOff < 0 || yOff < 0 || xSize <= 0 || ySize <= 0 || xOff + xSize > owner.Width + 1e-6 || yOff + ySize > owner.Height + 1e-6)
            {
                throw new ApplicationException("Access window out of range in RasterIO().");
            }
        }
    }

    /// <summary>Cell values kept as narrow as their type allows: bytes for 8-bit types, floats for
    /// 16-bit and 32-bit float types, doubles for the rest.</summary>
    internal sealed class Cells
    {
        private readonly byte[] bytes;
        private readonly bool signed;
        private readonly float[] floats;
        private readonly double[] doubles;

        public Cells(DataType type, long count)
        {
            Length = count;
            signed = type == DataType.GDT_Int8;
            switch (type)
            {
                case DataType.GDT_Byte:
                case DataType.GDT_Int8:
                    bytes = new byte[count];
                    break;
                case DataType.GDT_UInt16:
                case DataType.GDT_Int16:
                case DataType.GDT_Float32:
                    floats = new float[count];
                    break;
                default:
                    doubles = new double[count];
                    break;
            }
        }

        public long Length { get; }

        public double this[long index]
        {
            get => bytes != null ? (signed ? (sbyte)bytes[index] : bytes[index]) : floats != null ? floats[index] : doubles[index];
            set
            {
                if (bytes != null)
                {
                    bytes[index] = signed ? (byte)(sbyte)value : (byte)value;
                }
                else if (floats != null)
                {
                    floats[index] = (float)value;
                }
                else
                {
                    doubles[index] = value;
                }
            }
        }

        public double[] ToArray()
        {
            var copy = new double[Length];
            for (long i = 0; i < Length; i++)
            {
                copy[i] = this[i];
            }

            return copy;
        }
    }
}
