// Stand-in for OSGeo.GDAL.Gdal (GDAL's raster module): opening rasters, the GTiff driver and the
// utilities DorveTo calls (warp, translate, build-VRT, fill-nodata), done in memory and written as
// GeoTIFF. Only GeoTIFF is read or written: any other file fails to open as GDAL does for a format
// it has no driver for, and build-VRT writes its mosaic as a GeoTIFF instead of VRT XML.
// A progress callback answering 0 stops an operation, which then returns null. Own code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace OSGeo.GDAL
{
    public static class Gdal
    {
        public delegate int GDALProgressFuncDelegate(double Complete, IntPtr Message, IntPtr Data);

        private static readonly Dictionary<string, string> ConfigOptions = new Dictionary<string, string>();

        /// <summary>The GTiff driver is built in; there is nothing to register.</summary>
        public static void AllRegister()
        {
        }

        public static void SetConfigOption(string pszKey, string pszValue)
        {
            lock (ConfigOptions)
            {
                ConfigOptions[pszKey] = pszValue;
            }
        }

        public static Driver GetDriverByName(string name) =>
            string.Equals(name, Driver.GTiff, StringComparison.OrdinalIgnoreCase) ? new Driver() : null;

        public static Dataset Open(string utf8_path, Access eAccess)
        {
            if (!File.Exists(utf8_path))
            {
                throw new ApplicationException(utf8_path + ": No such file or directory");
            }

            if (!GeoTiff.IsTiff(utf8_path))
            {
                throw new ApplicationException("'" + utf8_path + "' not recognized as a supported file format.");
            }

            return GeoTiff.Read(utf8_path, eAccess);
        }

        /// <summary>Reprojects the sources into a new GeoTIFF. Options: -s_srs, -t_srs, -r near|bilinear|cubic…,
        /// -dstnodata, -srcnodata, -of GTiff, -co (ignored), -overwrite.</summary>
        public static Dataset Warp(string dest, Dataset[] object_list, GDALWarpAppOptions warpAppOptions, GDALProgressFuncDelegate callback, string callback_data)
        {
            string sourceSrs = null, targetSrs = null;
            double? targetNoData = null, sourceNoData = null;
            bool interpolate = false;
            warpAppOptions.Walk(
                name => name == "-s_srs" || name == "-t_srs" || name == "-r" || name == "-dstnodata" || name == "-srcnodata" || name == "-of" || name == "-co" ? 1
                    : name == "-overwrite" || name == "-q" ? 0 : (int?)null,
                (name, values) =>
                {
                    switch (name)
                    {
                        case "-s_srs": sourceSrs = values[0]; break;
                        case "-t_srs": targetSrs = values[0]; break;
                        case "-r": interpolate = !values[0].StartsWith("near", StringComparison.OrdinalIgnoreCase); break;
                        case "-dstnodata": targetNoData = Number(values[0]); break;
                        case "-srcnodata": sourceNoData = Number(values[0]); break;
                        case "-of": CheckFormat(values[0]); break;
                    }
                });

            Dataset source = object_list[0];
            string sourceWkt = sourceSrs != null ? OSR.SpatialReference.FromDefinition(sourceSrs).ToString() : source.Projection;
            string targetWkt = targetSrs != null ? OSR.SpatialReference.FromDefinition(targetSrs).ToString() : sourceWkt;
            OSR.CoordinateTransformation forward = null, backward = null;
            if (sourceWkt.Length > 0 && targetWkt.Length > 0 && sourceWkt != targetWkt)
            {
                var from = new OSR.SpatialReference(sourceWkt);
                var to = new OSR.SpatialReference(targetWkt);
                from.SetAxisMappingStrategy(OSR.AxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER);
                to.SetAxisMappingStrategy(OSR.AxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER);
                forward = new OSR.CoordinateTransformation(from, to);
                backward = new OSR.CoordinateTransformation(to, from);
            }

            Dataset result = forward == null
                ? Dataset.CreateLike(dest, source.Width, source.Height, source.Bands)
                : SuggestGrid(dest, source, forward);
            if (forward == null)
            {
                result.Transform = (double[])source.Transform.Clone();
            }

            result.Projection = targetWkt;
            double? noData = targetNoData ?? sourceNoData ?? source.Bands[0].NoData;
            foreach (Band band in result.Bands)
            {
                band.NoData = noData;
                for (long i = 0; i < band.Values.Length; i++)
                {
                    band.Values[i] = noData ?? 0;
                }
            }

            foreach (Dataset each in object_list)
            {
                if (sourceNoData.HasValue)
                {
                    each.Bands.ForEach(b => b.NoData = sourceNoData);
                }

                if (!Paint(result, each, backward, interpolate, callback))
                {
                    return null;
                }
            }

            GeoTiff.Write(result);
            result.Dirty = false;
            return result;
        }

        /// <summary>Copies a raster into a new GeoTIFF. Options: -of GTiff, -ot type, -b band (repeatable),
        /// -a_srs, -a_nodata, -mo KEY=VALUE (repeatable), -co (ignored), -q.</summary>
        public static Dataset wrapper_GDALTranslate(string dest, Dataset dataset, GDALTranslateOptions translateOptions, GDALProgressFuncDelegate callback, string callback_data)
        {
            DataType? type = null;
            var bands = new List<int>();
            string srs = null;
            double? noData = null;
            var metadata = new Dictionary<string, string>();
            translateOptions.Walk(
                name => name == "-of" || name == "-ot" || name == "-b" || name == "-a_srs" || name == "-a_nodata" || name == "-mo" || name == "-co" ? 1
                    : name == "-q" ? 0 : (int?)null,
                (name, values) =>
                {
                    switch (name)
                    {
                        case "-of": CheckFormat(values[0]); break;
                        case "-ot": type = ParseType(values[0]); break;
                        case "-b": bands.Add(int.Parse(values[0], CultureInfo.InvariantCulture)); break;
                        case "-a_srs": srs = values[0]; break;
                        case "-a_nodata": noData = Number(values[0]); break;
                        case "-mo":
                            int split = values[0].IndexOf('=');
                            metadata[split < 0 ? values[0] : values[0].Substring(0, split)] = split < 0 ? string.Empty : values[0].Substring(split + 1);
                            break;
                    }
                });

            List<Band> selected = (bands.Count == 0 ? Enumerable.Range(1, dataset.RasterCount) : bands)
                .Select(b => dataset.GetRasterBand(b) ?? throw new ApplicationException("Band " + b + " requested, but only bands 1 to " + dataset.RasterCount + " available.")).ToList();
            var result = new Dataset(dest, Access.GA_Update, dataset.Width, dataset.Height)
            {
                Transform = (double[])dataset.Transform.Clone(),
                Projection = srs != null ? OSR.SpatialReference.FromDefinition(srs).ToString() : dataset.Projection,
            };
            foreach (KeyValuePair<string, string> item in dataset.Metadata.Concat(metadata))
            {
                result.Metadata[item.Key] = item.Value;
            }

            for (int b = 0; b < selected.Count; b++)
            {
                Band source = selected[b];
                var band = new Band(result, type ?? source.DataType, source.ColorInterpretation) { NoData = noData ?? source.NoData };
                foreach (KeyValuePair<string, string> item in source.Metadata)
                {
                    band.Metadata[item.Key] = item.Value;
                }

                for (long i = 0; i < band.Values.Length; i++)
                {
                    band.Values[i] = Band.Clamp(source.Values[i], band.DataType);
                }

                result.Bands.Add(band);
                if (callback != null && callback((b + 1.0) / selected.Count, IntPtr.Zero, IntPtr.Zero) == 0)
                {
                    return null;
                }
            }

            GeoTiff.Write(result);
            return result;
        }

        /// <summary>Mosaics the named rasters (same bands, first one's cell size; later ones on top) into one
        /// GeoTIFF at <paramref name="dest"/>; options other than empty ones are not taken.</summary>
        public static Dataset wrapper_GDALBuildVRT_names(string dest, string[] source_filenames, GDALBuildVRTOptions options, GDALProgressFuncDelegate callback, string callback_data)
        {
            options.Walk(name => null, (name, values) => { });
            List<Dataset> sources = source_filenames.Select(name => Open(name, Access.GA_ReadOnly)).ToList();
            Dataset first = sources[0];
            double cellX = Math.Abs(first.Transform[1]), cellY = Math.Abs(first.Transform[5]);
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (Dataset source in sources)
            {
                foreach (double[] corner in new[] { new double[] { 0, 0 }, new double[] { source.Width, source.Height } })
                {
                    source.ToWorld(corner[0], corner[1], out double x, out double y);
                    minX = Math.Min(minX, x);
                    maxX = Math.Max(maxX, x);
                    minY = Math.Min(minY, y);
                    maxY = Math.Max(maxY, y);
                }
            }

            Dataset result = Dataset.CreateLike(dest, Math.Max(1, (int)Math.Round((maxX - minX) / cellX)), Math.Max(1, (int)Math.Round((maxY - minY) / cellY)), first.Bands);
            result.Transform = new[] { minX, cellX, 0, maxY, 0, -cellY };
            result.Projection = first.Projection;
            foreach (Band band in result.Bands)
            {
                band.NoData = first.Bands[0].NoData;
                for (long i = 0; i < band.Values.Length; i++)
                {
                    band.Values[i] = band.NoData ?? 0;
                }
            }

            foreach (Dataset source in sources)
            {
                if (source.RasterCount != first.RasterCount)
                {
                    throw new ApplicationException(source.Path + " has a different number of bands than the first source.");
                }

                if (!Paint(result, source, null, false, callback))
                {
                    return null;
                }
            }

            GeoTiff.Write(result);
            result.Dirty = false;
            return result;
        }

        /// <summary>Fills no-data cells from the nearest cells with data along eight directions within
        /// <paramref name="maxSearchDist"/> cells, weighted by inverse squared distance, then smooths the
        /// filled cells with 3x3 means <paramref name="smoothingIterations"/> times.</summary>
        public static int FillNodata(Band targetBand, Band maskBand, double maxSearchDist, int smoothingIterations, string[] options,
            GDALProgressFuncDelegate callback, string callback_data)
        {
            Dataset owner = targetBand.Owner;
            int width = owner.Width, height = owner.Height;
            double[] original = targetBand.Values.ToArray();
            bool Valid(int column, int row) =>
                targetBand.IsData(original[(long)row * width + column]) && (maskBand == null || maskBand.Values[(long)row * width + column] != 0);
            var filled = new List<long>();
            int reach = (int)Math.Ceiling(maxSearchDist);
            for (int row = 0; row < height; row++)
            {
                for (int column = 0; column < width; column++)
                {
                    if (Valid(column, row))
                    {
                        continue;
                    }

                    double sum = 0, weights = 0;
                    for (int dx = -1; dx <= 1; dx++)
                    {
                        for (int dy = -1; dy <= 1; dy++)
                        {
                            for (int step = 1; (dx != 0 || dy != 0) && step <= reach; step++)
                            {
                                int x = column + dx * step, y = row + dy * step;
                                double distance = step * Math.Sqrt(dx * dx + dy * dy);
                                if (x < 0 || y < 0 || x >= width || y >= height || distance > maxSearchDist)
                                {
                                    break;
                                }

                                if (Valid(x, y))
                                {
                                    sum += original[(long)y * width + x] / (distance * distance);
                                    weights += 1 / (distance * distance);
                                    break;
                                }
                            }
                        }
                    }

                    if (weights > 0)
                    {
                        targetBand.Values[(long)row * width + column] = Band.Clamp(sum / weights, targetBand.DataType);
                        filled.Add((long)row * width + column);
                    }
                }

                if (callback != null && callback((row + 1.0) / height, IntPtr.Zero, IntPtr.Zero) == 0)
                {
                    return 3;
                }
            }

            for (int pass = 0; pass < smoothingIterations; pass++)
            {
                double[] current = targetBand.Values.ToArray();
                foreach (long index in filled)
                {
                    int row = (int)(index / width), column = (int)(index % width);
                    double sum = 0;
                    int count = 0;
                    for (int y = Math.Max(0, row - 1); y <= Math.Min(height - 1, row + 1); y++)
                    {
                        for (int x = Math.Max(0, column - 1); x <= Math.Min(width - 1, column + 1); x++)
                        {
                            if (targetBand.IsData(current[(long)y * width + x]))
                            {
                                sum += current[(long)y * width + x];
                                count++;
                            }
                        }
                    }

                    targetBand.Values[index] = Band.Clamp(sum / count, targetBand.DataType);
                }
            }

            if (filled.Count > 0)
            {
                owner.MarkChanged();
            }

            return 0;
        }

        /// <summary>GDAL's suggested output: the source's outline carried over, cells square with the
        /// source's diagonal cell count.</summary>
        private static Dataset SuggestGrid(string dest, Dataset source, OSR.CoordinateTransformation forward)
        {
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            var xyz = new double[3];
            const int Steps = 20;
            for (int i = 0; i <= Steps; i++)
            {
                double f = (double)i / Steps;
                foreach (double[] edge in new[]
                         {
                             new[] { f * source.Width, 0.0 }, new[] { f * source.Width, source.Height },
                             new[] { 0.0, f * source.Height }, new[] { source.Width, f * source.Height },
                         })
                {
                    source.ToWorld(edge[0], edge[1], out double x, out double y);
                    try
                    {
                        forward.TransformPoint(xyz, x, y, 0);
                    }
                    catch (ApplicationException)
                    {
                        continue;
                    }

                    minX = Math.Min(minX, xyz[0]);
                    maxX = Math.Max(maxX, xyz[0]);
                    minY = Math.Min(minY, xyz[1]);
                    maxY = Math.Max(maxY, xyz[1]);
                }
            }

            if (minX >= maxX || minY >= maxY)
            {
                throw new ApplicationException("Cannot compute bounding box of the warped output.");
            }

            double cell = Math.Sqrt((maxX - minX) * (maxX - minX) + (maxY - minY) * (maxY - minY))
                          / Math.Sqrt((double)source.Width * source.Width + (double)source.Height * source.Height);
            Dataset result = Dataset.CreateLike(dest, Math.Max(1, (int)Math.Round((maxX - minX) / cell)), Math.Max(1, (int)Math.Round((maxY - minY) / cell)), source.Bands);
            result.Transform = new[] { minX, cell, 0, maxY, 0, -cell };
            return result;
        }

        /// <summary>Fills each target cell that a source cell covers, finding it through the target-to-source
        /// transformation (none: same system). False when the callback stops it.</summary>
        private static bool Paint(Dataset target, Dataset source, OSR.CoordinateTransformation backward, bool interpolate, GDALProgressFuncDelegate callback)
        {
            var xyz = new double[3];
            for (int row = 0; row < target.Height; row++)
            {
                for (int column = 0; column < target.Width; column++)
                {
                    target.ToWorld(column + 0.5, row + 0.5, out double x, out double y);
                    if (backward != null)
                    {
                        try
                        {
                            backward.TransformPoint(xyz, x, y, 0);
                        }
                        catch (ApplicationException)
                        {
                            continue;
                        }

                        x = xyz[0];
                        y = xyz[1];
                    }

                    if (!source.ToPixel(x, y, out double sourceColumn, out double sourceRow))
                    {
                        continue;
                    }

                    for (int b = 0; b < target.Bands.Count && b < source.Bands.Count; b++)
                    {
                        if (source.Bands[b].Sample(sourceColumn, sourceRow, interpolate) is double value)
                        {
                            target.Bands[b].Values[(long)row * target.Width + column] = Band.Clamp(value, target.Bands[b].DataType);
                        }
                    }
                }

                if (callback != null && callback((row + 1.0) / target.Height, IntPtr.Zero, IntPtr.Zero) == 0)
                {
                    return false;
                }
            }

            return true;
        }

        private static void CheckFormat(string format)
        {
            if (!string.Equals(format, Driver.GTiff, StringComparison.OrdinalIgnoreCase))
            {
                throw new ApplicationException("Output driver `" + format + "' not recognised.");
            }
        }

        private static DataType ParseType(string name)
        {
            foreach (DataType type in Enum.GetValues(typeof(DataType)))
            {
                if (type != DataType.GDT_Unknown && string.Equals("GDT_" + name, type.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return type;
                }
            }

            throw new ApplicationException("Unknown output pixel type: " + name);
        }

        /// <summary>Like C's atof: the number a value starts with, else 0.</summary>
        private static double Number(string text)
        {
            for (int length = text.Length; length > 0; length--)
            {
                if (double.TryParse(text.Substring(0, length), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                {
                    return value;
                }
            }

            return 0;
        }
    }

    public class Driver
    {
        internal const string GTiff = "GTiff";

        internal Driver()
        {
        }

        /// <summary>A new GeoTIFF of zeros, written when flushed or disposed. Options are not taken.</summary>
        public Dataset Create(string utf8_path, int xsize, int ysize, int bands, DataType eType, string[] options)
        {
            var result = new Dataset(utf8_path, Access.GA_Update, xsize, ysize) { Dirty = true };
            bool rgb = bands >= 3 && eType == DataType.GDT_Byte;
            for (int b = 0; b < bands; b++)
            {
                ColorInterp interpretation = rgb ? (b < 3 ? ColorInterp.GCI_RedBand + b : ColorInterp.GCI_AlphaBand) : b == 0 ? ColorInterp.GCI_GrayIndex : ColorInterp.GCI_Undefined;
                result.Bands.Add(new Band(result, eType, interpretation));
            }

            return result;
        }

        public Dataset CreateCopy(string utf8_path, Dataset src, int strict, string[] options, Gdal.GDALProgressFuncDelegate callback, string callback_data) =>
            Gdal.wrapper_GDALTranslate(utf8_path, src, new GDALTranslateOptions(new string[0]), callback, callback_data);
    }
}
