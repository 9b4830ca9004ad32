/*
 * Extension and helper methods over a GDAL dataset: they read its affine geotransform, extent,
 * rotation, pixel size, metadata and spatial reference, and run band statistics, nodata filling
 * and overview building with a progress callback. The geotransform, spatial-reference and
 * projection readers catch exceptions and retry once. If the retry also fails, they return zeros
 * or null instead of throwing. Long operations take a Func<double, bool> and pass it either a 0..1
 * fraction or a 0..100 percentage, depending on the method. They turn its answer into the int that
 * GDAL's callback returns.
 */
using System;

internal static partial class DatasetExtensions
{
    public static Rectangle2 GetExtent(this OSGeo.GDAL.Dataset popertyDataset)
    {
        double width;
        double height;
        double left;
        double bottom;

        // Geotransform slots 0 and 3 are the origin x and y, and slots 1 and 5 are the pixel width
        // and height; rotation slots 2 and 4 are not used here. Example: origin (100, 500), pixel
        // size 10 and -10, raster 20 × 30 gives left 100, right 300, bottom 500, top 200.
        double[] geoTransform = popertyDataset.GetGeoTransform();
        width = geoTransform[1] * popertyDataset.RasterXSize;
        height = geoTransform[5] * popertyDataset.RasterYSize;
        left = geoTransform[0];
        bottom = geoTransform[3];
        double right = left + width;
        double top = bottom + height;
        var geoAngle = new Rectangle2(left, top, right, bottom);
        return geoAngle;
    }

    public static string GetMetadataItem2(this OSGeo.GDAL.Dataset popertyDataset, string name)
    {
        string item = default;
        try
        {
            // The empty string selects the default metadata domain; any exception is logged
            // through ExceptionReporter and turns into a null result.
            var attributeValue = popertyDataset.GetMetadataItem(name, string.Empty);
            item = attributeValue;
        }
        catch (Exception exception)
        {
            ExceptionReporter.LogException(exception, false);
            item = null;
        }
        return item;
    }

    public static bool HasRotation(this OSGeo.GDAL.Dataset popertyDataset)
    {
        double[] geoTransform = popertyDataset.GetGeoTransform();
        // True when either rotation term is nonzero; a failed read gives all zeros and therefore
        // false.
        return geoTransform[2] != 0 || geoTransform[4] != 0;
    }

    public static double GetPixelWidth(this OSGeo.GDAL.Dataset popertyDataset) => (popertyDataset.GetGeoTransform())[1];

    public static double GetPixelHeight(this OSGeo.GDAL.Dataset popertyDataset) => (popertyDataset.GetGeoTransform())[5];

    public static double[] GetGeoTransform(this OSGeo.GDAL.Dataset popertyDataset)
    {
        // Six slots for GDAL to fill. If both the call and its single retry throw, the zero-filled
        // array is returned, so GetExtent gets a zero-size extent at 0,0 instead of an exception.
        double[] geoTransform = new double[6];
        try
        {
            popertyDataset.GetGeoTransform(geoTransform);
        }
        catch (Exception)
        {
            try
            {
                popertyDataset.GetGeoTransform(geoTransform);
            }
            catch (Exception)
            {
            }
        }

        return geoTransform;
    }

    public static int GetEpsgCode(this OSGeo.GDAL.Dataset popertyDataset)
    {
        OSGeo.OSR.SpatialReference spatialReference = popertyDataset.GetSpatialReference();
        // Returns -1 when there is no spatial reference or the root authority is not EPSG; an EPSG
        // code that does not parse as an int yields 0 from TryParse.
        if (spatialReference != null)
        {
            var code = spatialReference.GetAuthorityCode(null);
            if (spatialReference.GetAuthorityName(null) == "EPSG")
            {
                int.TryParse(code, out int result);
                return result;
            }
        }
        return -1;
    }

    public static OSGeo.OSR.SpatialReference GetSpatialReference(this OSGeo.GDAL.Dataset popertyDataset)
    {
        OSGeo.OSR.SpatialReference item = default;
        try
        {
            OSGeo.OSR.SpatialReference spatialReference = popertyDataset.GetSpatialRef();
            item = spatialReference;
        }
        catch (Exception)
        {
            try
            {
                OSGeo.OSR.SpatialReference spatialReference = popertyDataset.GetSpatialRef();
                item = spatialReference;
            }
            catch (Exception)
            {
                OSGeo.OSR.SpatialReference spatialReference = null;
                return spatialReference;
            }
        }
        return item;
    }

    public static string GetProjectionWkt(this OSGeo.GDAL.Dataset popertyDataset)
    {
        string item = default;
        try
        {
            // Same retry pattern as GetSpatialReference, giving the WKT string, or null when both
            // attempts throw.
            var projection = popertyDataset.GetProjection();
            item = projection;
        }
        catch
        {
            try
            {
                var projection = popertyDataset.GetProjection();
                item = projection;
            }
            catch
            {
                string projection = null;
                item = projection;
            }
        }
        return item;
    }

    public static void ComputeStatisticsWithProgress(OSGeo.GDAL.Dataset dataset, Func<double, bool> action)
    {
        var rasterBand = dataset.GetRasterBand(1);
        var approximateStatistics = false;
        // Uses band 1 only, with exact rather than approximate statistics; min, max and mean are
        // discarded. The callback gets a 0..100 percentage, and its true is handed back as 0,
        // false as 1.
        rasterBand.ComputeStatistics(approximateStatistics, out double min, out double max, out double mean, out _, (pctComplete, message, data) =>
        {
            var result = action(pctComplete * 100);
            return result ? 0 : 1;
        }, null);
    }

    public static void FillNoData(OSGeo.GDAL.Dataset dataset, int maxSearchDistance, Func<double, bool> action)
    {
        var rasterBand = dataset.GetRasterBand(1);
        var work = true;
        // Band 1, no mask band, one smoothing iteration and no options. Unlike the statistics
        // method, the callback gets the raw 0..1 fraction, with the same true-to-0, false-to-1
        // mapping.
        OSGeo.GDAL.Gdal.FillNodata(rasterBand, null, maxSearchDistance, 1, new string[] { }, (pctComplete, message, data) =>
        {
            work = action(pctComplete);
            return !work ? 1 : 0;
        }, null);
    }

    public static void ResampleLanczos(OSGeo.GDAL.Dataset dataset, Func<double, bool> action) => Resample(dataset, ResamplingMethod.Lanczos, action);

    public static void ResampleAverage(OSGeo.GDAL.Dataset dataset, Func<double, bool> action) => Resample(dataset, ResamplingMethod.Average, action);

    /// <summary>
    /// Builds the dataset's overviews by <paramref name="method"/>, at factors 2, 4, 8, ... until the larger
    /// side is 256 pixels or less; the callback gets the raw 0..1 fraction.
    /// </summary>
    private static void Resample(OSGeo.GDAL.Dataset dataset, ResamplingMethod method, Func<double, bool> action)
    {
        var levels = new System.Collections.Generic.List<int>();
        // Example: for a 1000 × 600 raster, 1000/1 and 1000/2 both exceed 256, adding factors 2
        // and 4; then 1000/4 = 250 ends the loop. A raster whose larger side is 256 or less gets
        // an empty level list.
        for (int level = 2; Math.Max(dataset.RasterXSize, dataset.RasterYSize) / (level / 2) > 256; level *= 2)
        {
            levels.Add(level);
        }

        var state = new UnscaledProgressState { callback = action };
        // The resampling name is the enum name upper-cased, so Lanczos becomes LANCZOS.
        dataset.BuildOverviews(method.ToString().ToUpperInvariant(), levels.ToArray(), state.OnUnscaledProgress, null);
    }

    /// <summary>
    /// Expands a bounding box by half a pixel on each side.
    /// </summary>
    /// <param name="coordArea">The coordinate bounding box (this instance is not modified).</param>
    /// <param name="width">The width of the image in pixels.</param>
    /// <param name="height">The height of the image in pixels.</param>
    /// <returns>A new instance with the expanded bounds.</returns>
    public static Rectangle2 PadExtent(Rectangle2 coordArea, int width, int height)
    {
        // Width is divided by the pixel width and height by the pixel height, so each half-pixel
        // uses its own image dimension; for a 100 × 50 box at 200 × 100 px this gives 0.5 × 100 / 200 = 0.25.
        var halfPixelWidthCoordinate = 0.5 * (coordArea.GetWidth() / width);
        // The division is in double, so a zero width or height yields an infinite pad rather than
        // an exception.
        var halfPixelHeightCoordinate = 0.5 * (coordArea.GetHeight() / height);

        var lat2 = coordArea.GetMinY() - halfPixelHeightCoordinate;
        var lat1 = coordArea.GetMinX() - halfPixelWidthCoordinate;
        var lat3 = coordArea.GetMaxX() + halfPixelWidthCoordinate;
        var lat4 = coordArea.GetMaxY() + halfPixelHeightCoordinate;

        var expandedCoord = new Rectangle2(lat1, lat2, lat3, lat4);

        return expandedCoord;
    }

    /// <summary>
    /// Stores the callback's latest answer in lastResult and returns it as 0 for true, 1 for false,
    /// passing the fraction through unchanged.
    /// </summary>
    private sealed class ProgressState
    {
        //fields
        public bool lastResult;
        public Func<double, bool> callback;

        internal int OnProgress(double pctComplete, IntPtr message, IntPtr data)
        {
            this.lastResult = callback(pctComplete);
            return this.lastResult == true ? 0 : 1;
        }
    }

    private sealed class PercentProgressState
    {
        //fields
        public bool lastResult;
        public Func<double, bool> callback;

        internal int OnPercentProgress(double pctComplete, IntPtr message, IntPtr data)
        {
            // Scales the fraction to a percentage before calling back, so 0.25 becomes 25.
            this.lastResult = callback(pctComplete * 100);
            return this.lastResult == true ? 0 : 1;
        }
    }

    /// <summary>
    /// Passes the raw fraction through; Resample uses this variant for overview building.
    /// </summary>
    private sealed class UnscaledProgressState
    {
        //fields
        public bool lastResult;
        public Func<double, bool> callback;

        internal int OnUnscaledProgress(double pctComplete, IntPtr message, IntPtr data)
        {
            this.lastResult = callback(pctComplete);
            return this.lastResult == true ? 0 : 1;
        }
    }
}
