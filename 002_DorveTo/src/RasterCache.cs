/*
 * Opens raster files through GDAL and checks whether each fits the image reading path or the
 * elevation grid path. When a file's coordinate system differs from the requested one, it warps
 * the file into a temporary GeoTIFF and returns a reader or grid over that copy. Warped copies are
 * cached in two dictionaries keyed by source path and target system, so each pair is warped only
 * once. Every temp path is also listed, and Initialize deletes those files and clears all three
 * collections. The class also creates empty GeoTIFF outputs and copies files with their projection
 * blanked. Two schedulers are started in the constructor and passed to the objects it returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Reactive.Linq;
using System.Threading;
using OSGeo.GDAL;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DataType = OSGeo.GDAL.DataType;

internal sealed partial class RasterCache : ICoordinateSystemFactory2, ILifecycle, ITextSetting
{
    /// <summary>
    /// Turns a dataset's projection WKT into a horizontal system, and the result is compared with
    /// default to detect an unknown system.
    /// </summary>
    private readonly ICoordinateSystemService _horizontalCsConverter;
    /// <summary>
    /// The value is the warped temp path. Tuple compares its parts with Equals, so the same file
    /// and an equal target reuse one copy.
    /// </summary>
    private readonly IDictionary<Tuple<string, HorizontalCoordinateSystem>, string> _tempConvertedFiles;
    private readonly IDictionary<Tuple<string, CompoundCoordinateSystem>, string> _tempCompoundFiles;
    /// <summary>
    /// Holds every temp file made by either copy method, so Initialize can delete them.
    /// </summary>
    private readonly IList<string> _allTempFiles;
    /// <summary>
    /// Used by elevation grids and grid handles, while the parallel scheduler goes to color readers
    /// and point grids.
    /// </summary>
    private readonly DedicatedThreadScheduler _globalProgressSequence;
    private readonly DedicatedThreadScheduler _globalProgressParallel;
    public RasterCache(ICoordinateSystemService horizontalCsConverter)
    {
        this._horizontalCsConverter = horizontalCsConverter;
        this._tempConvertedFiles = new Dictionary<Tuple<string, HorizontalCoordinateSystem>, string>();
        this._tempCompoundFiles = new Dictionary<Tuple<string, CompoundCoordinateSystem>, string>();
        this._allTempFiles = new List<string>();
        // Each worker is started here, before any reader or grid can receive its scheduler.
        this._globalProgressParallel = new DedicatedThreadScheduler(string.Empty, CancellationToken.None);
        this._globalProgressParallel.StartWorker();
        this._globalProgressSequence = new DedicatedThreadScheduler(string.Empty, CancellationToken.None);
        this._globalProgressSequence.StartWorker();
    }

    IElevationGrid ICoordinateSystemFactory2.CreateCoordinateSystem(
        string fileName,
        CompoundCoordinateSystem compoundCs,
        float offsetZ)
        => this.GetWriter(fileName, compoundCs, offsetZ);

    IRasterSource ICoordinateSystemFactory2.CreateCompoundCoordinateSystem(
        string fileName,
        HorizontalCoordinateSystem targetHorizontalCs)
        => this.GetReader(fileName, targetHorizontalCs);

    IPropertyBag ICoordinateSystemFactory2.CreateHorizontalSystem(
        string fileName,
        HorizontalCoordinateSystem targetHorizontalCs)
    {
        // First tries the file as an elevation grid in a compound system built from the target
        // with no vertical part. Only when that returns null does it fall back to the image
        // reader, which can also return null.
        IPropertyBag resultOfCompound = this.GetWriter(fileName, CoordinateSystemFacade.GetCompound(targetHorizontalCs, null), 0f);
        var result = resultOfCompound ?? this.GetReader(fileName, targetHorizontalCs);
        return result;
    }

    /// <summary>
    /// Runs the image test, with shouldRead set to true, while TryGetCode runs the grid test.
    /// </summary>
    bool ICoordinateSystemFactory2.TryGetDisplayName(
        string fileName,
        out string validationMessage)
        => this.CanRead(fileName, true, out validationMessage);

    bool ICoordinateSystemFactory2.TryGetCode(
        string fileName,
        out string validationMessage)
        => this.CanRead(fileName, false, out validationMessage);

    bool ICoordinateSystemFactory2.IsKnownName(
        string fileName)
    {
        // The image test runs first, and the grid test runs only if the image test fails.
        bool Internal() => this.CanRead(fileName, true, out _);
        var result = Internal()
            || this.CanRead(fileName, false, out _);

        return result;
    }

    IProjectSession ICoordinateSystemFactory2.CreateProjection(
        int sizeX,
        int sizeY,
        HorizontalCoordinateSystem targetHorizontalCs,
        double noDataValue,
        string fileName,
        Rectangle2 bounds,
        bool asObserver)
    {
        // Creates the file on disk and closes it at once, and the returned handle reopens it by
        // name. The handle uses scale 1 and offset 0, and gets a scheduler only when asObserver is
        // true.
        this.CreateDataset(sizeX, sizeY, targetHorizontalCs, fileName, bounds, noDataValue, false, asObserver).Dispose();

        var progressSequence = asObserver ? this._globalProgressSequence : null;

        return new GridHandle(fileName, 1f, 0f, progressSequence);
    }

    IImageWriter ICoordinateSystemFactory2.CreateGeographicSystem(
        int sizeX,
        int sizeY,
        HorizontalCoordinateSystem targetHorizontalCs,
        string fileName,
        Rectangle2 bounds,
        bool asObserver)
    {
        // An image has three byte bands, and no no-data value is written to it.
        this.CreateDataset(sizeX, sizeY, targetHorizontalCs, fileName, bounds, 0d, true, asObserver).Dispose();

        var progressSequence = asObserver ? this._globalProgressParallel : null;

        return new PointGridHandle(fileName, progressSequence);
    }

    void ICoordinateSystemFactory2.RegisterAlias(
        string from,
        string to)
    {
        // File.Copy throws if the target already exists, because overwrite is off. Then only the
        // copy's projection is cleared, and its geotransform stays.
        File.Copy(from, to);

        using var dataset = Gdal.Open(to, Access.GA_Update);

        dataset.SetProjection(string.Empty);
        dataset.FlushCache();
        dataset.Dispose();
    }

    void ILifecycle.Initialize()
    {
        // Each deletion is tried on its own, and an error on one file is swallowed so the others
        // are still tried. The collections are cleared afterwards anyway, so files that failed to
        // delete drop out of tracking.
        foreach (var fileName in this._allTempFiles)
        {
            string temp = null;
            try
            {
                if (File.Exists(temp = fileName))
                {
                    File.Delete(temp);
                }
            }
            catch (Exception)
            {
            }
        }

        this._tempCompoundFiles.Clear();
        this._tempConvertedFiles.Clear();
        this._allTempFiles.Clear();
    }

    void ITextSetting.SetValue(string value)
    {
        // Sets the folder for temp copies, where null or empty means next to the source file.
        this.m_baseDir = value;
    }

    string ITextSetting.GetValue()
    {
        return this.m_baseDir;
    }

    private static string FormatValue(double value)
    {
        // A new NumberFormatInfo has culture-independent defaults, and here only its decimal
        // separator is replaced.
        var format = new NumberFormatInfo();
        format.NumberDecimalSeparator = StringResolver.ResolveString(-1973322083);
        return value.ToString(format);
    }

    private static bool HasValidGeoTransformMatrix(Dataset dataset)
    {
        // (0,1,0,0,0,1) is GDAL's default for a file with no georeferencing, and any other matrix
        // counts as valid.
        double[] geoTransform = DatasetExtensions.GetGeoTransform(dataset);
        return !(geoTransform[0] == 0d
            && geoTransform[1] == 1d
            && geoTransform[2] == 0d
            && geoTransform[3] == 0d
            && geoTransform[4] == 0d
            && geoTransform[5] == 1d);
    }

    private IElevationGrid GetWriter(string fileName, CompoundCoordinateSystem compoundCs, float offsetZ)
    {
        // Runs the grid test, so a file that passes only as an image gets null.
        var validation = this.CanRead(fileName, shouldRead: false, out _);

        if (!validation)
        {
            return null;
        }

        HorizontalCoordinateSystem actualCs;
        // Opened only to read the projection WKT, and closed before the file is opened again.
        using (var dataset = Gdal.Open(fileName, Access.GA_ReadOnly))
        {
            var actualHorizontal = DatasetExtensions.GetProjectionWkt(dataset);
            actualCs = this._horizontalCsConverter.FindHorizontalSystem(actualHorizontal);
        }

        // If either system is unknown or local, or the file already matches the target horizontal
        // system and the target has no vertical part, the grid reads the original file with no
        // warping.
        if (actualCs == default
            || compoundCs == default
            || actualCs.Type == HorizontalCoordinateSystemType.Local
            || compoundCs.HorizontalCs.Type == HorizontalCoordinateSystemType.Local
            || (actualCs == compoundCs?.HorizontalCs && compoundCs.VerticalCs == default))
        {
            var result = new ScaledRasterBand(fileName, 1f, offsetZ, this._globalProgressSequence);
            return result;
        }

        double verticalMin;
        double verticalMax;
        var succeeded = false;

        // A grid with no scheduler reads min and max from the original file. If either read
        // throws, both become 0 and succeeded stays false, so no metadata is written.
        using (IElevationGrid localReader = new ScaledRasterBand(fileName, 1f, offsetZ, (DedicatedThreadScheduler)null))
        {
            try
            {
                verticalMin = localReader.GetMinimum2();
                verticalMax = localReader.GetMaximum2();
                succeeded = true;
            }
            catch (Exception)
            {
                verticalMin = 0;
                verticalMax = 0;
                succeeded = false;
            }
        }

        var pair = new Tuple<string, CompoundCoordinateSystem>(fileName, compoundCs);
        // Min and max are computed on every call, but only the first request for this pair warps
        // the file and writes them. Later requests reuse the cached copy.
        if (!this._tempCompoundFiles.ContainsKey(pair))
        {
            // The source side is the file's horizontal system combined with ellipsoidal height.
            // MakeCompoundCopy adds the cache entry that the next lines index.
            this.MakeCompoundCopy(fileName, CoordinateSystemFacade.WithEllipsoidalHeight(actualCs), compoundCs);

            if (succeeded)
            {
                // Stores the original min and max on the warped copy's first band as metadata,
                // formatted by FormatValue.
                using var writer = Gdal.Open(this._tempCompoundFiles[pair], Access.GA_Update);
                var band = writer.GetRasterBand(1);
                band.SetMetadataItem(StringResolver.ResolveString(-1973048012), FormatValue(verticalMin), string.Empty);
                band.SetMetadataItem(StringResolver.ResolveString(-1973047603), FormatValue(verticalMax), string.Empty);
            }
        }

        // Stays 1 unless both horizontal systems name a measurement system and those systems
        // differ. In that case it is the result of converting one unit of the file's default
        // length unit into the target's.
        float scaleConversion = 1;
        if (true
            && actualCs.MeasurementSystem.HasValue
            && compoundCs.HorizontalCs.MeasurementSystem.HasValue
            && actualCs.MeasurementSystem != compoundCs.HorizontalCs.MeasurementSystem)
        {
            scaleConversion = (float)MeasurementSystemHelper.ConvertTo(
                MeasurementSystemFacade.DefaultLengthUnit(actualCs.MeasurementSystem.Value),
                MeasurementSystemFacade.DefaultLengthUnit(compoundCs.HorizontalCs.MeasurementSystem.Value),
                1);
        }

        var resultGeoTiffWriter = new ScaledRasterBand(this._tempCompoundFiles[pair], scaleConversion, offsetZ, this._globalProgressSequence);

        return resultGeoTiffWriter;
    }

    /// <summary>
    /// Get reader given file name and target horizontal cs.
    /// </summary>
    private IRasterSource GetReader(string fileName, HorizontalCoordinateSystem targetHorizontalCs)
    {
        // Runs the image test, so a file that passes only as a grid gets null.
        var validation = this.CanRead(fileName, shouldRead: true, out _);

        if (!validation)
        {
            return null;
        }

        // The dataset is read only for its projection, so it is closed at once on either path.
        var dataset = Gdal.Open(fileName, Access.GA_ReadOnly);
        var projectionWkt = DatasetExtensions.GetProjectionWkt(dataset);
        dataset.Dispose();
        var localHorizontal = this._horizontalCsConverter.FindHorizontalSystem(projectionWkt);

        // Warps only when both systems are known, they differ, and neither is local; otherwise the
        // reader uses the original file.
        if (true
            && localHorizontal != default
            && targetHorizontalCs != default
            && localHorizontal != targetHorizontalCs
            && localHorizontal.Type != HorizontalCoordinateSystemType.Local
            && targetHorizontalCs.Type != HorizontalCoordinateSystemType.Local)
        {
            var pair = new Tuple<string, HorizontalCoordinateSystem>(fileName, targetHorizontalCs);
            // The key holds only the file and the target, so a later call reuses this copy.
            if (!this._tempConvertedFiles.ContainsKey(pair))
            {
                this.MakeHorizontalCopy(fileName, localHorizontal, targetHorizontalCs);
            }

            var converted = new RasterColorReader(this._tempConvertedFiles[pair], this._globalProgressParallel);

            return converted;
        }

        var result = new RasterColorReader(fileName, this._globalProgressParallel);

        return result;
    }

    private void MakeHorizontalCopy(string fromFile, HorizontalCoordinateSystem actual, HorizontalCoordinateSystem target)
    {
        var tempPath = this.GetTempPath(fromFile);
        var key = new Tuple<string, HorizontalCoordinateSystem>(fromFile, target);

        CoordinateHelper.WarpRasterHorizontal(fromFile, tempPath, actual, target, x => false);
        // Dictionary.Add throws on a duplicate key, which is why both callers check ContainsKey
        // first.
        this._tempConvertedFiles.Add(key, tempPath);
        this._allTempFiles.Add(tempPath);
    }

    private void MakeCompoundCopy(string fromFile, CompoundCoordinateSystem actual, CompoundCoordinateSystem target)
    {
        var tempPath = this.GetTempPath(fromFile);

        // The warp runs before anything is recorded, so if it throws, no cache or temp-list entry
        // is added.
        CoordinateHelper.WarpRasterCompound(fromFile, tempPath, actual, target, x => false, false);

        var key = new Tuple<string, CompoundCoordinateSystem>(fromFile, target);
        this._tempCompoundFiles.Add(key, tempPath);
        this._allTempFiles.Add(tempPath);
    }

    /// <summary>
    /// Only band 1's type and the band count decide the result, and any exception gives false with
    /// a message.
    /// </summary>
    private bool CanRead(string fileName, bool shouldRead, out string validationMessage)
    {
        Dataset dataset = null;
        try
        {
            dataset = Gdal.Open(fileName, Access.GA_ReadOnly);

            if (dataset == null)
            {
                validationMessage = "The specified file could be opened with GDAL Api.";
                return false;
            }

            if (!HasValidGeoTransformMatrix(dataset))
            {
                validationMessage = "The specified file does not contain a valid GeoTransform matrix.";
                return false;
            }

            var bandCount = dataset.RasterCount;
            var band = dataset.GetRasterBand(1);
            var bandDataType = band.DataType;

            // Byte, UInt16, Int16 or palette bands count as image data. This check runs before the
            // band-count check, so a three-band byte file passes as an image.
            if (bandDataType == DataType.GDT_Byte
                || bandDataType == DataType.GDT_UInt16
                || bandDataType == DataType.GDT_Int16
                || band.GetColorInterpretation() == ColorInterp.GCI_PaletteIndex)
            {
                if (shouldRead)
                {
                    validationMessage = string.Empty;
                    return true;
                }

                validationMessage = "The specified file uses an image driver.";
                return false;
            }

            // With any other type, Int8, Unknown or more than two bands fail both tests; a
            // three-band float file is an example.
            if (bandDataType == DataType.GDT_Int8
                || bandDataType == DataType.GDT_Unknown
                || bandCount > 2)
            {
                validationMessage = "The specified file uses an unsupported raster driver or contains an unexpected RGB band.";
                return false;
            }

            // Reaching this point means the band looks like grid data, which the image test
            // rejects.
            if (shouldRead)
            {
                validationMessage = "The specified file uses an unknown grid driver.";
                return false;
            }

            validationMessage = string.Empty;
            return true;
        }
        catch (Exception)
        {
            validationMessage = "The specified file uses an unsupported raster driver or contains an unexpected RGB band.";
            return false;
        }
        finally
        {
            // Runs on every path, including the early returns and the catch.
            dataset?.Dispose();
        }
    }

    /// <summary>
    /// Creates an empty GeoTIFF over the bounds, north up: three byte bands for an image, or one
    /// float band of elevations whose no-data value is given. The system is written as its WKT
    /// (a local system) or its EPSG code.
    /// </summary>
    private Dataset CreateDataset(int sizeX, int sizeY, HorizontalCoordinateSystem targetHorizontalCs, string fileName, Rectangle2 bounds, double noDataValue, bool isImage, bool asObserver)
    {
        Driver driver = Gdal.GetDriverByName("GTiff");
        Dataset dataset = driver.Create(fileName, sizeX, sizeY, isImage ? 3 : 1, isImage ? DataType.GDT_Byte : DataType.GDT_Float32, Array.Empty<string>());
        // Example: an X range of 0 to 1000 over 500 columns gives a pixel width of 2. The origin
        // is the top-left corner (minX, maxY), and the negative height makes rows run southward.
        double pixelWidth = (bounds.GetMaxX() - bounds.GetMinX()) / sizeX;
        double pixelHeight = (bounds.GetMaxY() - bounds.GetMinY()) / sizeY;
        dataset.SetGeoTransform(new[] { bounds.GetMinX(), pixelWidth, 0d, bounds.GetMaxY(), 0d, -pixelHeight });

        // A null system leaves the file without a projection.
        if (targetHorizontalCs != null)
        {
            if (targetHorizontalCs.Type == HorizontalCoordinateSystemType.Local)
            {
                dataset.SetProjection(targetHorizontalCs.Wkt);
            }
            else
            {
                // Writes a non-local system as the WKT that GDAL builds from its EPSG code.
                var reference = new OSGeo.OSR.SpatialReference(string.Empty);
                reference.ImportFromEPSG(targetHorizontalCs.Epsg);
                reference.ExportToWkt(out string wkt, null);
                dataset.SetProjection(wkt);
            }
        }

        if (!isImage)
        {
            // Only an elevation file gets the no-data value.
            dataset.GetRasterBand(1).SetNoDataValue(noDataValue);
        }

        // The caller owns the returned dataset and must dispose it.
        return dataset;
    }

    private string GetTempPath(string baseFile)
    {
        // Example: with no base folder, dem.tif gives dem_temp.tif in the same folder, and that
        // path is then passed to GetUniqueFilePath.
        var baseDir = this.m_baseDir;
        if (string.IsNullOrEmpty(this.m_baseDir))
        {
            baseDir = Path.GetDirectoryName(baseFile);
        }

        var result = FileUtilities.GetUniqueFilePath(
            Path.Combine(baseDir, Path.GetFileNameWithoutExtension(baseFile) + "_temp.tif"),
            Array.Empty<string>());

        return result;
    }

    /// <summary>
    /// Set only through ITextSetting, and null until then.
    /// </summary>
    private string m_baseDir;
}
