internal abstract partial class RasterDatasetBase : IPropertyBag, System.IDisposable {
    /// <summary>
    /// Every reopen in OpenDataset uses this access mode, and IsReadOnly reports true only for
    /// GA_ReadOnly.
    /// </summary>
    private readonly OSGeo.GDAL.Access access;
    /// <summary>
    /// The EPSG code is read once, right after the first open, and is kept across later reloads;
    /// IsWebMercator, IsHidden and GetEpsgCode all test this stored value.
    /// </summary>
    private readonly int epsgCode;
    /// <summary>
    /// Starts as Easting and becomes Westing when the spatial reference has a west-pointing axis;
    /// if reading that reference throws, Easting stays.
    /// </summary>
    protected readonly DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisX axisX;
    protected readonly DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisY axisY;
    /// <summary>
    /// ReloadDataset swaps this handle after each failed attempt, so code must fetch it through
    /// GetDataset each time instead of keeping its own reference.
    /// </summary>
    private OSGeo.GDAL.Dataset dataset;
    private readonly string path;
    /// <summary>
    /// When null, CallWithRetry and RunWithRetry run their delegates on the calling thread;
    /// otherwise they block until the scheduler has run them.
    /// </summary>
    private readonly DedicatedThreadScheduler dispatcher;
    /// <summary>
    /// Static, so it is shared by every instance; when true, a call that succeeds only after a
    /// retry is not logged.
    /// </summary>
    private static bool suppressRetryReport;
    /// <summary>
    /// Accessed only under a lock on itself, in GetCachedExtent.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, Rectangle2> extentCache = new System.Collections.Generic.Dictionary<string, Rectangle2>();

    public RasterDatasetBase(string path, OSGeo.GDAL.Access access, DedicatedThreadScheduler dispatcher) {
        this.path = path;
        this.dispatcher = dispatcher;
        this.access = access;
        // Must run before anything else here, because GetDataset returns null until the first
        // open.
        ReloadDataset();
        epsgCode = DatasetExtensions.GetEpsgCode(GetDataset());
        try {
            axisX = DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisX.Easting;
            axisY = DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisY.Northing;
            OSGeo.OSR.SpatialReference reference = GetDataset().GetSpatialRef();
            DatasetExtensions.GetPixelWidth(GetDataset());
            if (reference != null) {
                // Axis indexes 0 and 1 are both checked, so a west or south orientation on either
                // axis flips X or Y, whatever the axis order.
                OSGeo.OSR.AxisOrientation first = reference.GetAxisOrientation(null, 0);
                OSGeo.OSR.AxisOrientation second = reference.GetAxisOrientation(null, 1);
                if (first == OSGeo.OSR.AxisOrientation.OAO_West || second == OSGeo.OSR.AxisOrientation.OAO_West) {
                    axisX = DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisX.Westing;
                }
                if (first == OSGeo.OSR.AxisOrientation.OAO_South || second == OSGeo.OSR.AxisOrientation.OAO_South) {
                    axisY = DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisY.Southing;
                }
            }
        } catch (System.Exception) {
        }
    }

    public string GetPath() {
        return path;
    }

    protected DedicatedThreadScheduler GetDispatcher() {
        return dispatcher;
    }

    protected OSGeo.GDAL.Dataset GetDataset() {
        return dataset;
    }

    Rectangle2 IPropertyBag.GetValue(string key) {
        return GetCachedExtent(key);
    }

    string IPropertyBag.GetUnitText() {
        return ReadUnitText();
    }

    bool IPropertyBag.IsWebMercator() {
        // EPSG 3857 is the Web Mercator code.
        return epsgCode == 3857;
    }

    bool IPropertyBag.IsHidden() {
        // These three codes, and no others, count as hidden.
        return epsgCode == 99999 || epsgCode == 99998 || epsgCode == 99997;
    }

    int IPropertyBag.GetEpsgCode() {
        return epsgCode;
    }

    string IPropertyBag.GetName() {
        return GetPath();
    }

    // The pixel size: GetMinimum is a pixel's width, GetMaximum its height (negative for a north-up raster).
    double IPropertyBag.GetMinimum() {
        return CallWithRetry(() => DatasetExtensions.GetPixelWidth(GetDataset()), true, nameof(IPropertyBag.GetMinimum));
    }

    double IPropertyBag.GetMaximum() {
        return CallWithRetry(() => DatasetExtensions.GetPixelHeight(GetDataset()), true, nameof(IPropertyBag.GetMaximum));
    }

    bool IPropertyBag.IsEnabled() {
        // Reports whether the geotransform has rotation terms, through HasRotation.
        return CallWithRetry(() => DatasetExtensions.HasRotation(GetDataset()), true, nameof(IPropertyBag.IsEnabled));
    }

    // A raster in geographic degrees: its horizontal system is picked from the UTM zone of its centre.
    bool IPropertyBag.IsLocked() {
        return CallWithRetry(() => {
            OSGeo.OSR.SpatialReference reference = GetDataset().GetSpatialRef();
            return reference != null && reference.IsGeographic() == 1;
        }, true, nameof(IPropertyBag.IsLocked));
    }

    bool IPropertyBag.IsReadOnly() {
        return access == OSGeo.GDAL.Access.GA_ReadOnly;
    }

    int IPropertyBag.GetDepth() {
        // RasterCount is the number of bands, so a three-band image gives 3.
        return CallWithRetry(() => GetDataset().RasterCount, true, nameof(IPropertyBag.GetDepth));
    }

    int IPropertyBag.GetWidth() {
        return CallWithRetry(GetRasterWidth, true, nameof(IPropertyBag.GetWidth));
    }

    int IPropertyBag.GetHeight() {
        return CallWithRetry(GetRasterHeight, true, nameof(IPropertyBag.GetHeight));
    }

    double? IPropertyBag.GetMinValue() {
        return CallWithRetry(() => {
            // GDAL numbers bands from 1, so this reads the first band; hasValue 0 means the band
            // stores no minimum and the result is null rather than 0.
            GetDataset().GetRasterBand(1).GetMinimum(out double value, out int hasValue);
            return hasValue != 0 ? value : default(double?);
        }, true, nameof(IPropertyBag.GetMinValue));
    }

    double? IPropertyBag.GetMaxValue() {
        return CallWithRetry(() => {
            GetDataset().GetRasterBand(1).GetMaximum(out double value, out int hasValue);
            return hasValue != 0 ? value : default(double?);
        }, true, nameof(IPropertyBag.GetMaxValue));
    }

    string IPropertyBag.GetDescription() {
        return CallWithRetry(GetUnitsMetadata, true, nameof(IPropertyBag.GetDescription));
    }

    public void Dispose() {
        // Setting the field to null makes a second Dispose do nothing.
        dataset?.Dispose();
        dataset = null;
    }

    protected void ReloadDataset() {
        // The old handle is closed before the file is reopened, so the file is never held open
        // twice by this instance.
        dataset?.Dispose();
        dataset = OpenDataset();
    }

    // The extent is read once for each key and kept.
    protected Rectangle2 GetCachedExtent(string key) {
        // The lock stops two threads that ask for the same key at once from both reading the
        // extent; the projection string in Item2 is read but dropped.
        lock (extentCache) {
            if (!extentCache.TryGetValue(key, out Rectangle2 extent)) {
                extent = CallWithRetry(GetExtentAndProjection, true, nameof(GetCachedExtent)).Item1;
                extentCache[key] = extent;
            }
            return extent;
        }
    }

    protected string ReadUnitText() {
        return CallWithRetry(GetProjection, true, nameof(ReadUnitText));
    }

    /// <summary>
    /// With retry true, there are at most 20 attempts, and each failure but the last reopens the
    /// dataset; with retry false, there is one attempt and a failure is rethrown at once, wrapped
    /// with the operation name and attempt count.
    /// </summary>
    protected T CallWithRetry<T>(System.Func<T> function, bool retry, string operation) {
        RetryContext<T> context = new RetryContext<T>();
        context.Owner = this;
        context.Function = function;
        // RunOnDispatcher blocks the calling thread until the scheduler returns the result, so the
        // delegate's dataset access happens on the scheduler's thread.
        System.Func<T> call = GetDispatcher() == null ? context.Function : new System.Func<T>(context.RunOnDispatcher);
        int attempt = 0;
        while (attempt == 0 || retry && attempt < 20) {
            attempt++;
            try {
                T result = call();
                // A success on attempt 2 or later is logged as an exception that is given the
                // operation, attempt count and path; the call still returns normally.
                if (attempt > 1 && !suppressRetryReport) {
                    ExceptionReporter.LogException(new System.Exception(string.Format(StringResolver.ResolveString(-1973047483), operation, attempt, GetPath())), false);
                }
                return result;
            } catch (System.Exception ex) {
                if (retry && attempt < 20) {
                    // The delegates call GetDataset when they run, so the next attempt uses the
                    // freshly opened handle.
                    ReloadDataset();
                } else {
                    throw new System.Exception(string.Format(StringResolver.ResolveString(-1973047429), operation, attempt, ex.Message), ex);
                }
            }
        }
        // Each pass of the loop either returns or throws, so this line is reached only if the loop
        // ends without doing either.
        throw new System.Exception(string.Format(StringResolver.ResolveString(-1973051188), operation, attempt));
    }

    /// <summary>
    /// Same attempt and reload rules as CallWithRetry, but a success after retries is not logged.
    /// </summary>
    protected void RunWithRetry(System.Action action, bool retry, string operation) {
        ActionDispatch dispatch = new ActionDispatch();
        dispatch.Owner = this;
        dispatch.Action = action;
        System.Action call = GetDispatcher() == null ? dispatch.Action : new System.Action(dispatch.RunOnDispatcher);
        int attempt = 0;
        while (attempt == 0 || retry && attempt < 20) {
            attempt++;
            try {
                call();
                break;
            } catch (System.Exception ex) {
                if (retry && attempt < 20) {
                    ReloadDataset();
                } else {
                    throw new System.Exception(string.Format(StringResolver.ResolveString(-1973051243), operation, attempt, ex.Message), ex);
                }
            }
        }
    }

    /// <summary>
    /// Maps a request rectangle in world units onto the raster's pixel grid and the output grid; if
    /// the request misses the extent, the method returns early and every output stays 0. Example on
    /// X: extent 0..100, raster 1000 wide, request 50..150, output 200 wide gives left 0.5 and
    /// readX 500; right 1.5 gives readRight 1000 and outputRight 200·0.5 = 100. That makes
    /// readColumns 500 and outputColumns 100.
    /// </summary>
    protected void ComputeReadWindow(Rectangle2 extent, int rasterWidth, int rasterHeight, Rectangle2 requestExtent, int outputWidth, int outputHeight,
        out int outputX, out int outputY, out int outputColumns, out int outputRows,
        out int readX, out int readY, out int readColumns, out int readRows,
        out double outputXExact, out double outputYExact, out double outputColumnsExact, out double outputRowsExact) {
        outputX = 0;
        outputY = 0;
        outputColumns = 0;
        outputRows = 0;
        readX = 0;
        readY = 0;
        readColumns = 0;
        readRows = 0;
        outputXExact = 0d;
        outputYExact = 0d;
        outputColumnsExact = 0d;
        outputRowsExact = 0d;

        // Fractions are measured across the raster extent, so below 0 means the request starts
        // before the raster and 1 or more means it starts past the raster's far edge.
        double left = (requestExtent.GetMinX() - extent.GetMinX()) / (extent.GetMaxX() - extent.GetMinX());
        if (left >= 1d) {
            return;
        }
        int readLeft;
        double outputLeft;
        int outputLeftPixel;
        if (left <= 0d) {
            readLeft = 0;
            // The part of the request that lies before the raster becomes blank output columns:
            // here the fraction is measured across the request, not across the raster.
            double fraction = (extent.GetMinX() - requestExtent.GetMinX()) / (requestExtent.GetMaxX() - requestExtent.GetMinX());
            if (fraction >= 1d) {
                return;
            }
            outputLeft = outputWidth * fraction;
            // Start edges are floored and end edges are ceiled, so partly covered pixels are
            // included; the Exact outputs keep the unrounded values.
            outputLeftPixel = (int)System.Math.Floor(outputLeft);
        } else {
            readLeft = (int)System.Math.Floor(rasterWidth * left);
            outputLeftPixel = 0;
            outputLeft = 0d;
        }

        // Y fractions are measured upward from MinY, while output rows count down from the top,
        // hence the 1 - fraction below. Example: extent 0..100, 1000 rows, request -50..50, output
        // 200 high gives top 0.5 and readTop 500; bottom -0.5 gives readBottom 0 and outputBottom
        // 200·(1-0.5) = 100.
        double top = (requestExtent.GetMaxY() - extent.GetMinY()) / (extent.GetMaxY() - extent.GetMinY());
        if (top <= 0d) {
            return;
        }
        int readTop;
        double outputTop;
        int outputTopPixel;
        if (top >= 1d) {
            readTop = rasterHeight;
            double fraction = (extent.GetMaxY() - requestExtent.GetMinY()) / (requestExtent.GetMaxY() - requestExtent.GetMinY());
            if (fraction <= 0d) {
                return;
            }
            outputTop = outputHeight * (1d - fraction);
            outputTopPixel = (int)System.Math.Floor(outputTop);
        } else {
            readTop = (int)System.Math.Floor(rasterHeight * top);
            outputTopPixel = 0;
            outputTop = 0d;
        }

        double right = (requestExtent.GetMaxX() - extent.GetMinX()) / (extent.GetMaxX() - extent.GetMinX());
        if (right <= 0d) {
            return;
        }
        int readRight;
        double outputRight;
        int outputRightPixel;
        if (right >= 1d) {
            readRight = rasterWidth;
            double fraction = (extent.GetMaxX() - requestExtent.GetMinX()) / (requestExtent.GetMaxX() - requestExtent.GetMinX());
            if (fraction <= 0d) {
                return;
            }
            outputRight = outputWidth * fraction;
            outputRightPixel = (int)System.Math.Ceiling(outputRight);
        } else {
            readRight = (int)System.Math.Ceiling(rasterWidth * right);
            outputRightPixel = outputWidth;
            outputRight = outputWidth;
        }

        double bottom = (requestExtent.GetMinY() - extent.GetMinY()) / (extent.GetMaxY() - extent.GetMinY());
        if (bottom >= 1d) {
            return;
        }
        int readBottom;
        double outputBottom;
        int outputBottomPixel;
        if (bottom <= 0d) {
            readBottom = 0;
            double fraction = (extent.GetMinY() - requestExtent.GetMinY()) / (requestExtent.GetMaxY() - requestExtent.GetMinY());
            if (fraction >= 1d) {
                return;
            }
            outputBottom = outputHeight * (1d - fraction);
            outputBottomPixel = (int)System.Math.Ceiling(outputBottom);
        } else {
            readBottom = (int)System.Math.Floor(rasterHeight * bottom);
            outputBottomPixel = outputHeight;
            outputBottom = outputHeight;
        }

        readColumns = readRight - readLeft;
        // Abs is used because readTop lies above readBottom in these bottom-up row counts.
        readRows = System.Math.Abs(readTop - readBottom);
        outputColumns = outputRightPixel - outputLeftPixel;
        outputColumnsExact = outputRight - outputLeft;
        outputRows = outputBottomPixel - outputTopPixel;
        outputRowsExact = outputBottom - outputTop;
        outputY = outputTopPixel;
        outputYExact = outputTop;
        // The read row offset is readBottom, counted from MinY rather than from the top row.
        readY = readBottom;
        outputX = outputLeftPixel;
        outputXExact = outputLeft;
        readX = readLeft;
    }

    /// <summary>
    /// Does the X half of ComputeReadWindow for one axis, where raster and output both run from min
    /// to max. Example: extent 0..100, size 1000, request -50..50, output 200 gives start -0.5, so
    /// readOffset is 0 and outputOffset is 200·0.5 = 100; end 0.5 gives readEnd 500. Result:
    /// readCount 500 and outputCount 100.
    /// </summary>
    protected void ComputeWindowForward(double extentMin, double extentMax, int rasterSize, double requestMin, double requestMax, int outputSize,
        out int outputOffset, out int outputCount, out int readOffset, out int readCount, out double outputOffsetExact, out double outputCountExact) {
        outputOffset = 0;
        outputCount = 0;
        readOffset = 0;
        readCount = 0;
        outputOffsetExact = 0d;
        outputCountExact = 0d;

        double start = (requestMin - extentMin) / (extentMax - extentMin);
        if (start >= 1d) {
            return;
        }
        int readStart;
        double outputStart;
        int outputStartPixel;
        if (start <= 0d) {
            readStart = 0;
            double fraction = (extentMin - requestMin) / (requestMax - requestMin);
            if (fraction >= 1d) {
                return;
            }
            outputStart = outputSize * fraction;
            outputStartPixel = (int)System.Math.Floor(outputStart);
        } else {
            readStart = (int)System.Math.Floor(rasterSize * start);
            outputStartPixel = 0;
            outputStart = 0d;
        }

        double end = (requestMax - extentMin) / (extentMax - extentMin);
        if (end <= 0d) {
            return;
        }
        int readEnd;
        double outputEnd;
        int outputEndPixel;
        if (end >= 1d) {
            readEnd = rasterSize;
            double fraction = (extentMax - requestMin) / (requestMax - requestMin);
            if (fraction <= 0d) {
                return;
            }
            outputEnd = outputSize * fraction;
            outputEndPixel = (int)System.Math.Ceiling(outputEnd);
        } else {
            readEnd = (int)System.Math.Ceiling(rasterSize * end);
            outputEndPixel = outputSize;
            outputEnd = outputSize;
        }

        readCount = readEnd - readStart;
        outputCount = outputEndPixel - outputStartPixel;
        outputCountExact = outputEnd - outputStart;
        outputOffset = outputStartPixel;
        outputOffsetExact = outputStart;
        readOffset = readStart;
    }

    /// <summary>
    /// Same as ComputeWindowForward, but the output axis runs from requestMax down to requestMin.
    /// Example: extent 0..100, size 1000, request -50..50, output 200 gives readEnd 500 with output
    /// starting at 0; start -0.5 gives outputEnd 200·(1-0.5) = 100. Result: readCount 500,
    /// readOffset 0, outputCount 100.
    /// </summary>
    protected void ComputeWindowReverse(double extentMin, double extentMax, int rasterSize, double requestMin, double requestMax, int outputSize,
        out int outputOffset, out int outputCount, out int readOffset, out int readCount, out double outputOffsetExact, out double outputCountExact) {
        outputOffset = 0;
        outputCount = 0;
        readOffset = 0;
        readCount = 0;
        outputOffsetExact = 0d;
        outputCountExact = 0d;

        double end = (requestMax - extentMin) / (extentMax - extentMin);
        if (end <= 0d) {
            return;
        }
        int readEnd;
        double outputStart;
        int outputStartPixel;
        if (end >= 1d) {
            readEnd = rasterSize;
            double fraction = (extentMax - requestMin) / (requestMax - requestMin);
            if (fraction <= 0d) {
                return;
            }
            outputStart = outputSize * (1d - fraction);
            outputStartPixel = (int)System.Math.Floor(outputStart);
        } else {
            // The raster end is floored here, unlike the ceiling in ComputeWindowForward.
            readEnd = (int)System.Math.Floor(rasterSize * end);
            outputStartPixel = 0;
            outputStart = 0d;
        }

        double start = (requestMin - extentMin) / (extentMax - extentMin);
        if (start >= 1d) {
            return;
        }
        int readStart;
        double outputEnd;
        int outputEndPixel;
        if (start <= 0d) {
            readStart = 0;
            double fraction = (extentMin - requestMin) / (requestMax - requestMin);
            if (fraction >= 1d) {
                return;
            }
            outputEnd = outputSize * (1d - fraction);
            outputEndPixel = (int)System.Math.Ceiling(outputEnd);
        } else {
            readStart = (int)System.Math.Floor(rasterSize * start);
            outputEndPixel = outputSize;
            outputEnd = outputSize;
        }

        readCount = System.Math.Abs(readEnd - readStart);
        outputCount = outputEndPixel - outputStartPixel;
        outputCountExact = outputEnd - outputStart;
        outputOffset = outputStartPixel;
        outputOffsetExact = outputStart;
        readOffset = readStart;
    }

    private int GetRasterWidth() {
        return GetDataset().RasterXSize;
    }

    private int GetRasterHeight() {
        return GetDataset().RasterYSize;
    }

    private string GetUnitsMetadata() {
        return DatasetExtensions.GetMetadataItem2(GetDataset(), MetadataKeys.Units);
    }

    private OSGeo.GDAL.Dataset OpenDataset() {
        return OSGeo.GDAL.Gdal.Open(GetPath(), access);
    }

    /// <summary>
    /// Reads the extent and the projection WKT in one dispatched call; GetCachedExtent keeps only
    /// the extent.
    /// </summary>
    private System.Tuple<Rectangle2, string> GetExtentAndProjection() {
        Rectangle2 extent = DatasetExtensions.GetExtent(GetDataset());
        return new System.Tuple<Rectangle2, string>(extent, DatasetExtensions.GetProjectionWkt(GetDataset()));
    }

    private string GetProjection() {
        return DatasetExtensions.GetProjectionWkt(GetDataset());
    }

    /// <summary>
    /// Holds the owner and the delegate so that RunOnDispatcher can hand the delegate to the
    /// owner's scheduler and wait for it.
    /// </summary>
    private sealed class ActionDispatch {
        public RasterDatasetBase Owner;
        public System.Action Action;

        internal void RunOnDispatcher() {
            Owner.GetDispatcher().StartTask(Action).Wait();
        }
    }

    private sealed partial class RetryContext<T0> {
        public RasterDatasetBase Owner;
        public System.Func<T0> Function;

        /// <summary>
        /// Blocks on Result until the scheduler has run Function, then returns its value.
        /// </summary>
        internal T0 RunOnDispatcher() {
            return Owner.GetDispatcher().StartTaskWithResult(Function).Result;
        }
    }
}
