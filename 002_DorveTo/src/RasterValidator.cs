/*
 * Converts one or more input rasters into an output raster through GDAL, plus helpers for raw and
 * named-value inputs. The horizontal and compound paths share one pipeline: input files are merged
 * into a temp file (a VRT for several inputs, a plain copy for one), a local projection is fixed
 * in place, the result is warped into a second temp file, and that file is translated into the
 * output with assembled argument lists and then post-processed by
 * `CoordinateHelper.RunProcessWithCancel`. Progress reaches the caller as 5% after the warp and
 * 95% spread over translate and post-processing. Cancellation returns a `ValidationMessage`;
 * success returns null. Temp names come from a locked per-instance counter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OSGeo.GDAL;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Toolkit.Validation;

internal sealed class RasterValidator : IValidationRules
{
    private readonly ITextSetting _tempDirectorySetting;
    private readonly ICoordinateSystemFactory2 _coordinateSystemFactory;
    /// <summary>
    /// Advanced only inside `GetUniqueNo` under `_tempFileNameLock`, so concurrent validations on
    /// one instance get distinct temp file names.
    /// </summary>
    private int _tempFileNameSuffix;
    private readonly object _tempFileNameLock = new object();

    /// <summary>
    /// Shared base argument list for the translate step; callers copy it into a new list before
    /// appending, so the static list is never modified.
    /// </summary>
    private static readonly IList<string> _rasterParameterList = new List<string>()
    {
        StringResolver.ResolveString(-1973049252), StringResolver.ResolveString(-1973049246),
        StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973049220),
        StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973049334),
        StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973049318),
        StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973049289),
        StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973048896),
    };

    public RasterValidator(ITextSetting tempDirectorySetting, ICoordinateSystemFactory2 coordinateSystemFactory)
    {
        _tempDirectorySetting = tempDirectorySetting;
        _coordinateSystemFactory = coordinateSystemFactory;
    }

    /// <summary>
    /// `inputFiles` must be non-empty: `First()` throws `InvalidOperationException` on an empty
    /// array, and the length check picks the VRT merge only for two or more files.
    /// </summary>
    ValidationMessage IValidationRules.ValidateHorizontal(string[] inputFiles, string outputFile, HorizontalCoordinateSystem cs, int layerNumber, Func<double, bool> progress)
    {
        var tempFile = Path.Combine(_tempDirectorySetting.GetValue(), string.Format(StringResolver.ResolveString(-1973048857), GetUniqueNo()));
        if (inputFiles.Length > 1)
        {
            OverwriteMultipleRasters(inputFiles, tempFile);
        }
        else
        {
            OverwriteBySingleFiles(inputFiles.First(), tempFile);
        }

        // Must run before the warp, because it rewrites the temp file's projection in place and
        // the warp reads that projection.
        FixRasterProject(tempFile);

        var geoFile = Path.Combine(_tempDirectorySetting.GetValue(), string.Format(StringResolver.ResolveString(-1973048839), GetUniqueNo()));

        // The callback always returns false, so warp progress is not forwarded and this step
        // reports nothing until the fixed 5% below.
        CoordinateHelper.WarpRasterHorizontal(tempFile, geoFile, cs, cs, p => false);

        progress.Invoke(0.05);

        // Remaps the inner 0..1 progress into the remaining 95%; for example, inner 0.5 is
        // reported as 0.05 + 0.475 = 0.525.
        var result = OverwiteByRasterFile(geoFile, outputFile, cs, layerNumber,
            p => progress(0.05 + p * 0.95));
        // Both temp files are removed once a result exists, including a cancellation message, with
        // up to 10 delete attempts each.
        FileUtilities.DeleteFileWithRetries(geoFile, 10);
        FileUtilities.DeleteFileWithRetries(tempFile, 10);
        return result;
    }

    ValidationMessage IValidationRules.ValidateCompound(string[] inputFiles, string outputFile, CompoundCoordinateSystem cs, int layerNumber, Func<double, bool> progress)
    {
        var tempFile = Path.Combine(_tempDirectorySetting.GetValue(), string.Format(StringResolver.ResolveString(-1973048933), GetUniqueNo()));
        if (inputFiles.Length > 1)
        {
            OverwriteMultipleRasters(inputFiles, tempFile);
        }
        else
        {
            OverwriteBySingleFiles(inputFiles.First(), tempFile);
        }

        FixRasterProject(tempFile);

        // The temp raster's no-data value decides the vertical handling passed to the compound warp.
        var isCustomVerticalEpsgCode = false;
        // The data source is opened only to read its no-data value and is disposed before the warp
        // reopens the temp file.
        using (var tempFileDataSource = _coordinateSystemFactory.CreateCoordinateSystem(tempFile, null, 0f))
        {
            if (tempFileDataSource == null)
                throw new InvalidOperationException("Error when converting " + tempFile + "! Model may be previously opened and locked.");
            var noData = tempFileDataSource.GetNoDataValue2();

            // A no-data value outside ±1e37 is treated as a custom vertical code.
            var tooLargeOrTooSmall = Math.Pow(10d, 37d);
            if (noData < -tooLargeOrTooSmall || noData > tooLargeOrTooSmall)
                isCustomVerticalEpsgCode = true;
        }

        var geoFile = Path.Combine(_tempDirectorySetting.GetValue(), string.Format(StringResolver.ResolveString(-1973048970), GetUniqueNo()));
        CoordinateHelper.WarpRasterCompound(tempFile, geoFile, cs, cs, p => false, isCustomVerticalEpsgCode);

        progress.Invoke(0.05);

        var result = OverwriteWgs84BvcRaster(geoFile, outputFile, cs, layerNumber,
            p => progress(0.05 + p * 0.95));
        FileUtilities.DeleteFileWithRetries(geoFile, 10);
        FileUtilities.DeleteFileWithRetries(tempFile, 10);
        return result;
    }

    /// <summary>
    /// Dispatches on which lookup the factory recognizes: `TryGetCode` is tried first and passes
    /// false, then `TryGetDisplayName` passes true. Any other file raises `ArgumentException`, and
    /// the method returns null on every non-throwing path.
    /// </summary>
    ValidationMessage IValidationRules.ValidateValue(string inputFile, Func<double, bool> progress)
    {
        string code;
        if (_coordinateSystemFactory.TryGetCode(inputFile, out code))
        {
            CoordinateHelper.RunProcessWithCancel(inputFile, progress, false);
        }
        else if (_coordinateSystemFactory.TryGetDisplayName(inputFile, out code))
        {
            CoordinateHelper.RunProcessWithCancel(inputFile, progress, true);
        }
        else
        {
            throw new ArgumentException("Unhandled exception in RasterValidationService.RawProcess() for RAW DEM files!  The wrong file was sent to this method: " + inputFile + "\r\nContact the developer for further assistance");
        }
        return null;
    }

    /// <summary>
    /// Translates with a fixed argument list, then writes a world file beside the output holding
    /// the pixel size and top-left origin from the output's geotransform. A cancelled translate
    /// returns its message before any world file is written.
    /// </summary>
    ValidationMessage IValidationRules.ValidateNamedValue(string inputFile, string outputFile, Func<double, bool> progress)
    {
        var translateParameters = new List<string>()
        {
            StringResolver.ResolveString(-1973049252), StringResolver.ResolveString(-1973048614),
            StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973048600),
            StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973048698),
            StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973048685),
        };
        var result = TranslateRaster(inputFile, outputFile, translateParameters, progress);
        if (result != null)
            return result;

        // The world file keeps the output's base name and directory with a resolved suffix
        // appended.
        var worldFileName = Path.GetFileNameWithoutExtension(outputFile) + StringResolver.ResolveString(-1973048671);
        var worldFilePath = Path.Combine(Path.GetDirectoryName(outputFile), worldFileName);
        using (var dataset = Gdal.Open(outputFile, Access.GA_ReadOnly))
        {
            var geoTransform = DatasetExtensions.GetGeoTransform(dataset);
            // Indices 1 and 5 are the pixel width and height, and indices 0 and 3 are the top-left
            // x and y, following GDAL's geotransform order.
            var worldFileContent = string.Format(StringResolver.ResolveString(-1973048652), geoTransform[1], geoTransform[5], geoTransform[0], geoTransform[3]);
            // `false` means an existing world file is overwritten, not appended to.
            var writer = new StreamWriter(worldFilePath, false);
            writer.Write(worldFileContent);
            writer.Close();
        }

        // Removes a side file named after the output; any exception is swallowed, so a missing or
        // locked file does not fail the call.
        try
        {
            File.Delete(outputFile + StringResolver.ResolveString(-1973048758));
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// Opens the raster for update and, only for a local spatial reference, replaces its projection
    /// based on the linear units name. A null spatial reference makes `?.` yield null, which is not
    /// equal to 1, so the file is left unchanged.
    /// </summary>
    private static void FixRasterProject(string path)
    {
        var dataset = Gdal.Open(path, Access.GA_Update);
        var spatialRef = DatasetExtensions.GetSpatialReference(dataset);
        if (spatialRef?.IsLocal() == 1)
        {
            var measurementSystem = CoordinateHelper.ParseMeasurementSystem(spatialRef.GetLinearUnitsName());
            if (measurementSystem.HasValue)
            {
                switch (measurementSystem.Value)
                {
                    case MeasurementSystem.Metric:
                        dataset.SetProjection(StringResolver.ResolveString(-1973043765));
                        break;
                    case MeasurementSystem.ImperialUS:
                        dataset.SetProjection(StringResolver.ResolveString(-1973043588));
                        break;
                    case MeasurementSystem.ImperialIntl:
                        dataset.SetProjection(StringResolver.ResolveString(-1973043964));
                        break;
                    default:
                        // Reached only if `ParseMeasurementSystem` returns an enum value other
                        // than the three handled above.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                // Unrecognized units clear the projection entirely.
                dataset.SetProjection(string.Empty);
            }
        }
        dataset.Dispose();
    }

    private static void OverwriteBySingleFiles(string inputFile, string destination)
    {
        var sourceDataset = Gdal.Open(inputFile, Access.GA_ReadOnly);
        var driver = Gdal.GetDriverByName(StringResolver.ResolveString(-1973048739));
        // The progress callback always returns 1, so the copy is never cancelled; the returned
        // dataset is disposed immediately so the file is flushed and closed.
        driver.CreateCopy(destination, sourceDataset, 1, new string[0], (complete, message, data) => 1, StringResolver.ResolveString(-1973048733)).Dispose();
        sourceDataset.Dispose();
    }

    private static void OverwriteMultipleRasters(string[] inputFiles, string destination)
    {
        var options = new GDALBuildVRTOptions(new string[] { string.Empty });
        // `?.` tolerates a null result from the VRT build without throwing here.
        Gdal.wrapper_GDALBuildVRT_names(destination, inputFiles, options, (complete, message, data) => 1, StringResolver.ResolveString(-1973048827))?.Dispose();
    }

    /// <summary>
    /// Runs a GDAL translate, forwarding progress to `onProgress`; a true return from `onProgress`
    /// makes the callback return 0, which asks GDAL to stop. Returns null on success or a
    /// cancellation message after deleting the partial output.
    /// </summary>
    private static ValidationMessage TranslateRaster(string inputFile, string outputFile, IEnumerable<string> parameters, Func<double, bool> onProgress)
    {
        ValidationMessage result = null;
        var cancelled = false;
        using (var sourceDataset = Gdal.Open(inputFile, Access.GA_ReadOnly))
        {
            Dataset destinationDataset = null;
            try
            {
                destinationDataset = Gdal.wrapper_GDALTranslate(outputFile, sourceDataset, new GDALTranslateOptions(parameters.ToArray()),
                    (complete, message, data) =>
                    {
                        cancelled = onProgress.Invoke(complete);
                        return cancelled ? 0 : 1;
                    }, StringResolver.ResolveString(-1973048788));
            }
            catch (Exception ex)
            {
                // Only exceptions whose message contains the resolved text are swallowed; all
                // others propagate after the finally block.
                if (!ex.Message.Contains(StringResolver.ResolveString(-1973048364)))
                    throw;
            }
            finally
            {
                // Flushing before disposal writes pending blocks to disk; this runs even when
                // translate threw.
                destinationDataset?.FlushCache();
                destinationDataset?.Dispose();
            }
        }

        // `cancelled` holds the value from the last progress callback, so a cancel request that
        // was followed by further progress callbacks is not seen here.
        if (cancelled)
        {
            FileUtilities.DeleteFileWithRetries(outputFile, 10);
            result = new ValidationMessage(StringResolver.ResolveString(-1973048338), string.Empty, string.Empty, string.Empty);
        }
        return result;
    }

    /// <summary>
    /// Builds the coordinate-system argument: a local system uses its WKT, and any other uses
    /// "EPSG:" plus the code, for example Epsg 4326 gives "EPSG:4326". A null system yields null,
    /// which callers skip.
    /// </summary>
    private static string GetCsWkt(HorizontalCoordinateSystem horizontalCs)
    {
        string csWktString = null;

        if (horizontalCs != null)
        {
            csWktString = horizontalCs.Type == HorizontalCoordinateSystemType.Local ?
                horizontalCs.Wkt :
                String.Format("EPSG:{0}", horizontalCs.Epsg);
        }

        return csWktString;
    }

    /// <summary>
    /// Compound variant of the translate-and-process step. Progress is split 70% for translate and
    /// 30% for post-processing: translate at 1.0 reports 0.7, and processing at 0.5 reports 0.7 +
    /// 0.15 = 0.85.
    /// </summary>
    private ValidationMessage OverwriteWgs84BvcRaster(string path, string outputFile, CompoundCoordinateSystem cs, int layerNumber, Func<double, bool> onProgress)
    {
        var translateAttributes = new List<string>(_rasterParameterList);
        var csWkt = GetCsWkt(cs?.HorizontalCs);
        if (!String.IsNullOrEmpty(csWkt))
            translateAttributes.AddRange(new[] { StringResolver.ResolveString(-1973048333), csWkt });

        // The layer metadata uses the compound layer key, which distinguishes it from the
        // horizontal variant below.
        var layerMetadata = string.Format(StringResolver.ResolveString(-1973048444), MetadataKeys.CompoundLayerKey, layerNumber);
        var sourceMetadata = MetadataKeys.SourceKey + StringResolver.ResolveString(-1973357054) + MetadataKeys.SourceValue;
        IList<string> extraAttributes = new List<string>()
        {
            StringResolver.ResolveString(-1973048426), StringResolver.ResolveString(-1973046388),
            StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973048420),
            StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973048394),
            StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973048507),
            StringResolver.ResolveString(-1973048493), StringResolver.ResolveString(-1973312625),
            StringResolver.ResolveString(-1973048488), layerMetadata,
            StringResolver.ResolveString(-1973048488), sourceMetadata,
            StringResolver.ResolveString(-1973048466), StringResolver.ResolveString(-1973048457),
        };
        translateAttributes.AddRange(extraAttributes);

        var translateShare = 0.7;
        var processShare = 0.3;
        var processOffset = translateShare;

        var result = TranslateRaster(path, outputFile, translateAttributes, p => onProgress(p * translateShare));
        if (result != null)
            return result;

        // Cancellation of the post-process arrives as `OperationCanceledException`; the partial
        // output is deleted and a cancellation message is returned instead of throwing.
        try
        {
            CoordinateHelper.RunProcessWithCancel(outputFile, p => onProgress(processOffset + p * processShare), false);
        }
        catch (OperationCanceledException)
        {
            FileUtilities.DeleteFileWithRetries(outputFile, 10);
            return new ValidationMessage(StringResolver.ResolveString(-1973048338), string.Empty, string.Empty, string.Empty);
        }

        if (!File.Exists(outputFile))
            throw new Exception(StringResolver.ResolveString(-1973048456) + outputFile + StringResolver.ResolveString(-1973048123));

        // After processing, the output is reopened to confirm it contains data; an empty result is
        // deleted and reported as an exception.
        using (var grid = _coordinateSystemFactory.CreateCoordinateSystem(outputFile, null, 0f))
        {
            if (!grid.HasData())
            {
                FileUtilities.DeleteFileWithRetries(outputFile, 10);
                throw new Exception(StringResolver.ResolveString(-1973048102));
            }
        }

        return null;
    }

    /// <summary>
    /// Horizontal variant of the translate-and-process step. It adds arguments based on band 1 and
    /// the band count, then splits progress 55% for translate and 45% for post-processing.
    /// </summary>
    private ValidationMessage OverwiteByRasterFile(string path, string outputFile, HorizontalCoordinateSystem horizontalCs, int layerNumber, Func<double, bool> onProgress)
    {
        var translateAttributes = new List<string>(_rasterParameterList);
        var csWkt = GetCsWkt(horizontalCs);
        if (!String.IsNullOrEmpty(csWkt))
            translateAttributes.AddRange(new[] { StringResolver.ResolveString(-1973048333), csWkt });

        var layerMetadata = string.Format(StringResolver.ResolveString(-1973048444), MetadataKeys.HorizontalLayerKey, layerNumber);
        var sourceMetadata = MetadataKeys.SourceKey + StringResolver.ResolveString(-1973357054) + MetadataKeys.SourceValue;
        IList<string> extraAttributes = new List<string>()
        {
            StringResolver.ResolveString(-1973048426), StringResolver.ResolveString(-1973048158),
            StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973048151),
            StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973048256),
            StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973048228),
            StringResolver.ResolveString(-1973049226), StringResolver.ResolveString(-1973048202),
            StringResolver.ResolveString(-1973048488), layerMetadata,
            StringResolver.ResolveString(-1973048488), sourceMetadata,
        };
        translateAttributes.AddRange(extraAttributes);

        using (var sourceDataSource = Gdal.Open(path, Access.GA_ReadOnly))
        {
            // The extra argument is added only when band 1 is not 8-bit.
            if (sourceDataSource.GetRasterBand(1).DataType != DataType.GDT_Byte)
            {
                translateAttributes.Add(StringResolver.ResolveString(-1973048306));
            }

            // A paletted band takes priority over the band-count checks; one or two bands get
            // three identical argument pairs, and three or more get three pairs with differing
            // values.
            if (sourceDataSource.GetRasterBand(1).GetColorInterpretation() == ColorInterp.GCI_PaletteIndex)
            {
                translateAttributes.AddRange(new[] { StringResolver.ResolveString(-1973048301), StringResolver.ResolveString(-1973048283) });
            }
            else if (sourceDataSource.RasterCount <= 2)
            {
                translateAttributes.AddRange(new[]
                {
                    StringResolver.ResolveString(-1973048493), StringResolver.ResolveString(-1973312625),
                    StringResolver.ResolveString(-1973048493), StringResolver.ResolveString(-1973312625),
                    StringResolver.ResolveString(-1973048493), StringResolver.ResolveString(-1973312625)
                });
            }
            else
            {
                translateAttributes.AddRange(new[]
                {
                    StringResolver.ResolveString(-1973048493), StringResolver.ResolveString(-1973312625),
                    StringResolver.ResolveString(-1973048493), StringResolver.ResolveString(-1973048277),
                    StringResolver.ResolveString(-1973048493), StringResolver.ResolveString(-1973048269)
                });
            }
        }

        var translateShare = 0.55;
        var processShare = 0.45;
        var processOffset = translateShare;

        var result = TranslateRaster(path, outputFile, translateAttributes, p => onProgress(p * translateShare));
        if (result != null)
            return result;

        try
        {
            // Unlike the compound variant, this path passes true and does not reopen the output to
            // check for data.
            CoordinateHelper.RunProcessWithCancel(outputFile, p => onProgress(processOffset + p * processShare), true);
        }
        catch (OperationCanceledException)
        {
            FileUtilities.DeleteFileWithRetries(outputFile, 10);
            return new ValidationMessage(StringResolver.ResolveString(-1973048338), string.Empty, string.Empty, string.Empty);
        }

        if (!File.Exists(outputFile))
            throw new Exception(StringResolver.ResolveString(-1973048261) + outputFile + StringResolver.ResolveString(-1973048123));

        return null;
    }

    /// <summary>
    /// Post-increment under the lock hands out 0, 1, 2 and so on, one number per call for the
    /// lifetime of this instance.
    /// </summary>
    private int GetUniqueNo()
    {
        lock (_tempFileNameLock)
        {
            return _tempFileNameSuffix++;
        }
    }
}
