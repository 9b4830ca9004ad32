using OSGeo.GDAL;
using OSGeo.OSR;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reactive.Disposables;
using System.Text.RegularExpressions;
using System.Linq;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Resources;

internal static class CoordinateHelper
{
    private static readonly HashSet<int> ProgressMilestones = new HashSet<int>
    {
        0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100
    };

    public static string GetZoneName(IPropertyBag bag)
    {
        // The bag must be locked before its value is read, otherwise ArgumentException.
        if (!bag.IsLocked())
        {
            throw new ArgumentException();
        }

        return GetZoneName(bag.GetValue(string.Empty).GetCenter());
    }

    public static string GetZoneName(Point2D point) => BuildUtmWkt(getZone(point.X), getUseNorthing(point.Y));

    public static void RunProcessWithCancel(string path, Func<double, bool> isCancelled, bool useUtm)
    {
        // -proj4 adds the projection text to the output. -noct skips the coordinate
        // transformation. -mm forces min/max computation.
        var arguments = $"{(useUtm ? "-proj4" : "-noct")} -mm \"{path}\"";
        var processStartInfo = new ProcessStartInfo
        {
            FileName = PathConfig.GetGdalInfoPath(),
            RedirectStandardInput = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true,
            Arguments = arguments
        };
        // The child process gets its data and driver paths through the environment, independent of
        // the host's own settings.
        processStartInfo.EnvironmentVariables["GDAL_DATA"] = PathConfig.GdalDataDirectory;
        processStartInfo.EnvironmentVariables["GDAL_DRIVER_PATH"] = PathConfig.GdalDriverDirectory;
        var process = new Process
        {
            StartInfo = processStartInfo,
            EnableRaisingEvents = true
        };
        using (var disposable = process)
        {
            disposable.Start();
            using (var standardOutput = disposable.StandardOutput)
            {
                var str = string.Empty;
                while (!standardOutput.EndOfStream)
                {
                    var ch = -1;
                    try
                    {
                        ch = standardOutput.Read();
                    }
                    catch (Exception)
                    {
                        //ignored
                    }

                    // Characters are consumed one at a time so the cancel check runs as soon as
                    // each progress mark arrives, not only at line ends. A failed Read leaves ch
                    // at -1, which ends the inner loop.
                    while (ch >= 0)
                    {
                        var chStr = (char)ch;
                        str = str + chStr;

                        var percent = extractPercentFromInfoString(str);
                        if (percent.HasValue && isCancelled(percent.Value))
                        {
                            // The process is killed before throwing so the tool does not keep
                            // running after the caller has given up.
                            disposable.Kill();
                            throw new OperationCanceledException(Strings.User_terminated);
                        }

                        ch = -1;
                        try
                        {
                            ch = standardOutput.Read();
                        }
                        catch (Exception)
                        {
                            //ignored
                        }
                    }
                }
            }

            disposable.WaitForExit();

            if (disposable.ExitCode != 0)
            {
                // Standard error is read only after exit. Any non-zero exit code surfaces as a
                // generic exception carrying that text.
                throw new Exception(disposable.StandardError.ReadToEnd());
            }
        }
    }

    public static Dataset WarpRasterHorizontal(string source, string target,
        HorizontalCoordinateSystem sourceHorziontalCS, HorizontalCoordinateSystem projectToHorizontalCS,
        Func<double, bool> isCancelled)
    {
        string sourceWkt = null;
        string targetWkt = null;
        // Local systems have no EPSG code, so they produce no spatial reference text.
        if (sourceHorziontalCS != null && sourceHorziontalCS.Type != HorizontalCoordinateSystemType.Local)
        {
            sourceWkt = $"EPSG:{sourceHorziontalCS.Epsg}";
            if (projectToHorizontalCS != null && projectToHorizontalCS.Type != HorizontalCoordinateSystemType.Local)
                targetWkt = $"EPSG:{projectToHorizontalCS.Epsg}";
        }

        return Reproject(source, target, sourceWkt, targetWkt,
            true, isCancelled);
    }

    public static Dataset WarpRasterCompound(string source, string target,
        CompoundCoordinateSystem sourceCCs, CompoundCoordinateSystem projectToCCs,
        Func<double, bool> isCancelled, bool use3d)
    {
        var sourceWkt = GetCompoundWkt(sourceCCs);
        string targetWkt = null;
        // The target is resolved only when the source has one. A local or missing source system
        // leaves both null and the raster is warped without reprojection.
        if (sourceWkt != null)
        {
            targetWkt = GetCompoundWkt(projectToCCs);
        }

        return Reproject(source, target, sourceWkt, targetWkt, false, isCancelled, use3d);
    }

    internal static SpatialReference BuildSpatialReference(CompoundCoordinateSystem sourceCcs)
    {
        var source = new SpatialReference(sourceCcs.HorizontalCs.Wkt);
        // Traditional GIS order keeps x as easting or longitude whatever axis order the definition
        // declares.
        source.SetAxisMappingStrategy(AxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER);

        if (sourceCcs.HasEllipsoidalHeight)
            source.PromoteTo3D($"{sourceCcs.HorizontalCs.Description} + ({0} + {0})");
        else
            source.SetVertCS(sourceCcs.VerticalCs.Name, sourceCcs.VerticalCs.VerticalDatumName,
                2005);

        return source;
    }

    public static CoordinateTransformation CreateTransform(CompoundCoordinateSystem sourceCcs,
        CompoundCoordinateSystem projectToCcs)
    {
        // Returns null both when the two systems are equal and when building fails. Failures are
        // logged, not thrown.
        if (!sourceCcs.Equals(projectToCcs))
        {
            try
            {
                var source = BuildSpatialReference(sourceCcs);
                var target = BuildSpatialReference(projectToCcs);
                return new CoordinateTransformation(source, target);
            }
            catch (Exception ex)
            {
                ExceptionReporter.LogException(ex, false);
                return null;
            }
        }

        return null;
    }

    /// <summary>
    /// Get a specific coordinate system measurement system from the WKT string type.
    /// </summary>
    public static MeasurementSystem? ParseMeasurementSystem(string wkt)
    {
        // Matching is case-insensitive. Unrecognised names give null rather than a default system.
        switch (wkt.ToLower())
        {
            // The unit names that OSR reports for a system (GetLinearUnitsName, "...|UNIT").
            case "metre":
            case "meter":
            case "cs_metric":
            case "cs_metric_projected":
            case "cs_metric_geographic":
            case "cs_metricny":
            case "cs_metricny_projected":
            case "cs_metricny_geographic":
            case "cs_metricold_projected":
            case "cs_metricold_geographic":
                return MeasurementSystem.Metric;
            case "foot":
            case "cs_feetint":
            case "cs_feetint_projected":
            case "cs_feetint_geographic":
            case "cs_feetintny":
            case "cs_feetintny_projected":
            case "cs_feetintny_geographic":
            case "cs_feet":
            case "cs_feet_projected":
            case "cs_feet_geographic":
            case "cs_feetny":
            case "cs_feetny_projected":
            case "cs_feetny_geographic":
            case "cs_feetold_geographic":
                return MeasurementSystem.ImperialIntl;
            case "us survey foot":
            case "foot_us":
            case "cs_feet_us_geographic":
            case "cs_feet_us_projected":
            case "cs_feetus":
            case "cs_feetus_projected":
            case "cs_feetus_geographic":
            case "cs_feetusny":
            case "cs_feetusny_projected":
            case "cs_feetusny_geographic":
                return MeasurementSystem.ImperialUS;
            default:
                return null;
        }
    }

    public static string GetLocationLabel(IPropertyBag bag)
    {
        // The bag must be in Web Mercator, otherwise ArgumentException.
        if (!bag.IsWebMercator())
        {
            throw new ArgumentException();
        }

        return GetLocationLabel(bag.GetValue(string.Empty).GetCenter());
    }

    public static string GetLocationLabel(Point2D point)
    {
        var source = new SpatialReference(String.Empty);
        // Web Mercator (EPSG 3857) to WGS84 degrees (EPSG 4326), so the zone is picked from
        // longitude and latitude.
        source.ImportFromEPSG(3857);
        source.SetAxisMappingStrategy(AxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER);
        var target = new SpatialReference(String.Empty);
        target.ImportFromEPSG(4326);
        target.SetAxisMappingStrategy(AxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER);

        var forwards = new CoordinateTransformation(source, target);
        // for the outputs
        var xy = new double[3];

        forwards.TransformPoint(xy, point.X, point.Y, 0);

        var res = GetZoneName(new Point2D(xy[0], xy[1]));
        return res;
    }

    public static string BuildUtmWkt(int zone, bool useNorthing)
    {
        var projection = new SpatialReference(string.Empty);
        projection.SetWellKnownGeogCS("WGS84"); // the geographic coordinate system for WGS84, latitude, longitude
        projection.SetUTM(zone, useNorthing ? 1 : 0);
        // Attaches an EPSG code to the WKT when GDAL recognises the definition.
        projection.AutoIdentifyEPSG();
        return projection.ExportWkt();
    }

    public static string ExportWkt(this SpatialReference spatialReference)
    {
        // WKT1 in GDAL's flavour is forced so exported text stays in one format.
        spatialReference.ExportToWkt(out var wkt, new[] { "FORMAT=WKT1_GDAL" });
        return wkt;
    }

    /// <summary>
    /// Six-degree UTM zones counted from 180 degrees west. For example, longitude 13 gives 1 +
    /// 193/6 = 33.
    /// </summary>
    private static int getZone(double longitude) => (int)(1 + (longitude + 180) / 6);

    /// <summary>
    /// Latitude 0 counts as northern hemisphere.
    /// </summary>
    private static bool getUseNorthing(double latitude) => !(latitude < 0);

    private static double? extractPercentFromInfoString(string s)
    {
        // Searching right to left finds the latest number that is followed by "..", so the most
        // recent progress mark wins.
        var match = Regex.Match(s, "[0-9]+(?=\\.\\.)", RegexOptions.RightToLeft);
        if (!match.Success)
        {
            return null;
        }

        var v = Convert.ToInt32(match.Value);
        var valid = ProgressMilestones.Contains(v);
        // Only numbers GDAL prints as progress milestones count. Any other number, such as one
        // inside a path or value echoed earlier, yields null. A 10 is also rejected when "111."
        // appears in the text.
        if (!valid || (v == 10 && s.Contains("111.")))
        {
            return null;
        }

        // The dots before the milestone each add 2.5 percent. For "0...10..", the three dots
        // before 10 add 7.5, giving 17.5 and a return of 0.175.
        var length = Regex.Match(s, "(\\.)*(?=" + v + "\\.\\.)", RegexOptions.RightToLeft).Value.Length * 2.5;
        var percentComplete = v + length;
        return percentComplete * 0.01;
    }

    private static Dataset Reproject(string source, string target,
        string sourceHorziontalCs, string projectToHorizontalCs,
        bool useGeogFormat, Func<double, bool> isCancelled, bool use3d = false)
    {
        Dataset result = null;
        var progress = new ProgressCallbackState { IsCancelRequested = isCancelled };
        var list = new List<string>();
        // A target system is only passed alongside a source one. Without -s_srs the raster keeps
        // its own reference.
        if (!(string.IsNullOrEmpty(sourceHorziontalCs)))
        {
            list.Add("-s_srs");
            list.Add(sourceHorziontalCs);
            if (!(string.IsNullOrEmpty(projectToHorizontalCs)))
            {
                list.Add("-t_srs");
                list.Add(projectToHorizontalCs);
            }
        }

        if (useGeogFormat)
        {
            list.Add("-dstnodata");
            list.Add("TOPO");
        }
        else
        {
            list.Add("-dstnodata");
            list.Add(string.Format("{0}", -99999f));
            list.Add("-r");
            // 3D reprojection resamples bilinearly, otherwise cubic. Nodata -99999 marks cells
            // outside the source.
            var item2 = use3d ? "bilinear" : "cubic";
            list.Add(item2);
        }

        var src = Gdal.Open(source, Access.GA_ReadOnly);
        // The flag is reset before each warp so a cancel from an earlier run cannot delete this
        // run's output.
        progress.Cancelled = false;
        result = Gdal.Warp(target, new[] { src },
            new GDALWarpAppOptions(list.ToArray()),
            new Gdal.GDALProgressFuncDelegate(progress.OnProgress), "");

        // The source dataset is closed only after the warp, which reads from it synchronously.
        src.Dispose();
        // A cancelled warp can leave a partial file, so it is removed and null is returned. A
        // failed delete is ignored so the cancel result still stands.
        if (progress.Cancelled)
        {
            try
            {
                File.Delete(target);
            }
            catch (Exception)
            {
            }

            result = null;
        }

        return result;
    }

    internal static string GetCompoundWkt(CompoundCoordinateSystem coordinateSystem)
    {
        string wkt = null;
        if (coordinateSystem != null && coordinateSystem.HorizontalCs.Type != HorizontalCoordinateSystemType.Local)
        {
            wkt = $"EPSG:{coordinateSystem.HorizontalCs.Epsg}";
            // With 3D reprojection on, a vertical EPSG makes a compound "h+v" code. Without one,
            // full WKT is built so the ellipsoidal or named vertical part is still carried.
            if (CoordinateSystemFacade.Use3dReprojections)
            {
                if (coordinateSystem.VerticalCs != null)
                    wkt += $"+{coordinateSystem.VerticalCs.Epsg}";
                else
                    wkt = BuildSpatialReference(coordinateSystem).ExportWkt();
            }
        }

        return wkt;
    }

    private sealed class ProgressCallbackState
    {
        public bool Cancelled;
        public Func<double, bool> IsCancelRequested;

        internal int OnProgress(double complete, IntPtr message, IntPtr data)
        {
            // Returning 0 tells GDAL to abort the warp. Cancelled records that for Reproject.
            Cancelled = IsCancelRequested(complete);
            if (!Cancelled)
            {
                return 1;
            }

            return 0;
        }
    }
}
