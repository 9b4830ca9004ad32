// Stand-in for gdalinfo, GDAL's raster information tool, which no registry serves. Written from its
// one caller, DorveTo's CoordinateHelper.RunProcessWithCancel, which starts it as
// "gdalinfo [-proj4 | -noct] -mm <raster>", follows the progress marks it prints ("0...10...20...")
// and fails when it exits non-zero. It opens the raster through the stubs/OSGeo stand-in (GeoTIFF
// only), prints the size, the coordinate system (and its PROJ text for -proj4) and, for -mm, each
// band's minimum and maximum, computed over its cells with the progress shown as GDAL shows it.
// A file it cannot open ends it with GDAL's message and exit code 1. Own code.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using OSGeo.GDAL;
using OSGeo.OSR;

namespace GdalInfo
{
    internal static class Program
    {
        private static int lastTick = -1;

        private static int Main(string[] args)
        {
            bool minMax = args.Contains("-mm");
            bool proj4 = args.Contains("-proj4");
            string[] paths = args.Where(a => !a.StartsWith("-", StringComparison.Ordinal)).ToArray();
            if (paths.Length != 1 || args.Any(a => a.StartsWith("-", StringComparison.Ordinal) && a != "-mm" && a != "-proj4" && a != "-noct"))
            {
                Console.Error.WriteLine("Usage: gdalinfo [-mm] [-noct] [-proj4] datasetname");
                return 1;
            }

            Dataset dataset;
            try
            {
                dataset = Gdal.Open(paths[0], Access.GA_ReadOnly);
            }
            catch (ApplicationException e)
            {
                Console.Error.WriteLine("ERROR 4: " + e.Message);
                Console.Error.WriteLine("gdalinfo failed - unable to open '" + paths[0] + "'.");
                return 1;
            }

            using (dataset)
            {
                Console.WriteLine("Driver: GTiff/GeoTIFF");
                Console.WriteLine("Files: " + paths[0]);
                Console.WriteLine("Size is {0}, {1}", dataset.RasterXSize, dataset.RasterYSize);
                SpatialReference reference = dataset.GetSpatialRef();
                if (reference != null)
                {
                    reference.ExportToWkt(out string wkt, null);
                    Console.WriteLine("Coordinate System is:");
                    Console.WriteLine(wkt);
                    string text = proj4 ? ProjText(reference, wkt) : null;
                    if (text != null)
                    {
                        Console.WriteLine("PROJ.4 string is:");
                        Console.WriteLine("'" + text + "'");
                    }
                }

                var transform = new double[6];
                dataset.GetGeoTransform(transform);
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Origin = ({0:F15},{1:F15})", transform[0], transform[3]));
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Pixel Size = ({0:F15},{1:F15})", transform[1], transform[5]));
                for (int index = 1; index <= dataset.RasterCount; index++)
                {
                    Band band = dataset.GetRasterBand(index);
                    Console.WriteLine("Band {0} Type={1}, ColorInterp={2}", index, band.DataType.ToString().Substring(4),
                        band.GetColorInterpretation().ToString().Substring(4).Replace("Index", string.Empty).Replace("Band", string.Empty));
                    if (minMax)
                    {
                        int done = index - 1;
                        try
                        {
                            band.ComputeStatistics(false, out double min, out double max, out _, out _,
                                (complete, message, data) => Progress((done + complete) / dataset.RasterCount), null);
                            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "    Computed Min/Max={0:F3},{1:F3}", min, max));
                        }
                        catch (ApplicationException e)
                        {
                            Console.Error.WriteLine("ERROR 1: " + e.Message);
                        }
                    }

                    band.GetNoDataValue(out double noData, out int hasNoData);
                    if (hasNoData != 0)
                    {
                        Console.WriteLine("  NoData Value=" + noData.ToString("R", CultureInfo.InvariantCulture));
                    }
                }
            }

            return 0;
        }

        /// <summary>GDAL's terminal progress: one mark for each 2.5%, the tens as numbers, then " - done.".</summary>
        private static int Progress(double complete)
        {
            int tick = (int)(Math.Max(0, Math.Min(1, complete)) * 40);
            while (lastTick < tick)
            {
                lastTick++;
                Console.Write(lastTick % 4 == 0 ? (lastTick / 4 * 10).ToString(CultureInfo.InvariantCulture) : ".");
                if (lastTick == 40)
                {
                    Console.WriteLine(" - done.");
                }
            }

            return 1;
        }

        /// <summary>The system as PROJ text: geographic, or projected in Transverse Mercator, Mercator,
        /// Lambert conformal conic or Pseudo-Mercator; null for any other, for which none is printed.</summary>
        private static string ProjText(SpatialReference reference, string wkt)
        {
            double a = Number(reference.GetAttrValue("SPHEROID", 1));
            double rf = Number(reference.GetAttrValue("SPHEROID", 2));
            string ellipsoid = a == 6378137 && Math.Abs(rf - 298.257223563) < 1e-6
                ? "+datum=WGS84"
                : string.Format(CultureInfo.InvariantCulture, "+a={0} +rf={1}", a, rf);
            if (reference.IsGeographic() == 1)
            {
                return "+proj=longlat " + ellipsoid + " +no_defs";
            }

            if (reference.IsProjected() != 1)
            {
                return null;
            }

            string projection = reference.GetAttrValue("PROJECTION", 0);
            if (projection == "Popular Visualisation Pseudo Mercator")
            {
                return "+proj=merc +a=6378137 +b=6378137 +lat_ts=0 +lon_0=0 +x_0=0 +y_0=0 +k=1 +units=m +nadgrids=@null +wktext +no_defs";
            }

            string name = projection == "Transverse_Mercator" ? "tmerc"
                : projection == "Mercator_1SP" ? "merc"
                : projection == "Lambert_Conformal_Conic_2SP" ? "lcc"
                : null;
            if (name == null)
            {
                return null;
            }

            string text = "+proj=" + name;
            foreach (Match parameter in Regex.Matches(wkt, "PARAMETER\\[\"([^\"]+)\",([^\\]]+)\\]"))
            {
                int key = Array.IndexOf(ParameterNames, parameter.Groups[1].Value.ToLowerInvariant());
                if (key >= 0)
                {
                    text += " +" + ParameterKeys[key] + "=" + Number(parameter.Groups[2].Value).ToString("R", CultureInfo.InvariantCulture);
                }
            }

            string unit = reference.GetLinearUnitsName();
            string units = unit == "metre" || unit == "meter" ? " +units=m" : unit == "foot" ? " +units=ft" : unit == "US survey foot" ? " +units=us-ft" : string.Empty;
            return text + " " + ellipsoid + units + " +no_defs";
        }

        private static readonly string[] ParameterNames =
            { "latitude_of_origin", "central_meridian", "standard_parallel_1", "standard_parallel_2", "scale_factor", "false_easting", "false_northing" };

        private static readonly string[] ParameterKeys = { "lat_0", "lon_0", "lat_1", "lat_2", "k", "x_0", "y_0" };

        private static double Number(string text) =>
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : double.NaN;
    }
}
