/*
 * Exports the visible terrain to raster files, one per boundary item, either as a colour image
 * (TIF, or JP2 written to an intermediate file and then converted) or as an elevation grid. Both
 * export entry points write a log entry and hand a single format to ExportTerrainAsync. That
 * method checks the input mode and asks for a target path. It takes the finest sampling distance
 * among the visible sources as the pixel size. For each item it samples the data tile by tile,
 * blanks pixels outside the item's polygon, and writes the tiles through a writer from the
 * coordinate system factory, reporting progress to a dialog. Separately, each project item
 * operation change recomputes four boolean flags, which are pushed through subjects and exposed as
 * deduplicated status streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Export;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// 2D地形図エクスポート
/// </summary>
internal sealed partial class TerrainExportService : IExportService2, IStatusStreams2
{
    #region フィールド
    private readonly IUnitSettings2 _unitSettings;
    private readonly IExportFormatSelector _exportFormatSelector;
    private readonly IInputModeGuard _inputModeGuard;
    private readonly IValidationRules _validationRules;
    private readonly ITextService _textService;
    private readonly IPagedSource _pagedSource;
    private readonly IJobSource _jobSource;
    private readonly ICoordinateSystemFactory2 _coordinateSystemFactory;
    private readonly IBrowserInfo _browserInfo;
    private readonly IDataProvider _dataProvider;
    private readonly ICollectionQuery _collectionQuery;
    private readonly IProgressDialogService _progressDialogService;
    private readonly IFileDialogService _fileDialogService;
    private readonly IAsyncNameChecker _nameChecker;
    private readonly IHorizontalSystemProvider _horizontalSystemProvider;
    private readonly IToastPresenter _toastPresenter;

    /// <summary>
    /// Deduplicated views of the four subjects below, built in the constructor and returned by the
    /// IStatusStreams2 methods, so subscribers see a value only when it differs from the previous
    /// one.
    /// </summary>
    private readonly IObservable<bool> _hasAnyNodesObservable;
    private readonly IObservable<bool> _hasAnyFilteredNodesObservable;
    private readonly IObservable<bool> _hasAnyLabelsObservable;
    private readonly IObservable<bool> _hasAnyLayersObservable;
    /// <summary>
    /// Fed only by NodesChanged. A plain Subject replays nothing, so a new subscriber gets no value
    /// until the next project item change.
    /// </summary>
    private readonly ISubject<bool> _anyNodesSubject = new Subject<bool>();
    private readonly ISubject<bool> _anyFilteredNodesSubject = new Subject<bool>();
    private readonly ISubject<bool> _anyLayersSubject = new Subject<bool>();
    private readonly ISubject<bool> _anyLabelsSubject = new Subject<bool>();
    #endregion フィールド

    #region コンストラクタ
    /// <summary>
    /// drawingStateSource is not stored; it is used only to subscribe to project item operations.
    /// </summary>
    public TerrainExportService(
        IUnitSettings2 unitSettings,
        IExportFormatSelector exportFormatSelector,
        IInputModeGuard inputModeGuard,
        IDrawingStateSource drawingStateSource,
        IValidationRules validationRules,
        ITextService textService,
        IPagedSource pagedSource,
        IJobSource jobSource,
        ICoordinateSystemFactory2 coordinateSystemFactory,
        IBrowserInfo browserInfo,
        IDataProvider dataProvider,
        ICollectionQuery collectionQuery,
        IProgressDialogService progressDialogService,
        IFileDialogService fileDialogService,
        IAsyncNameChecker nameChecker,
        IHorizontalSystemProvider horizontalSystemProvider,
        IToastPresenter toastPresenter)
    {
        _unitSettings = unitSettings;
        _exportFormatSelector = exportFormatSelector;
        _inputModeGuard = inputModeGuard;
        _validationRules = validationRules;
        _textService = textService;
        _pagedSource = pagedSource;
        _jobSource = jobSource;
        _coordinateSystemFactory = coordinateSystemFactory;
        _browserInfo = browserInfo;
        _dataProvider = dataProvider;
        _collectionQuery = collectionQuery;
        _progressDialogService = progressDialogService;
        _fileDialogService = fileDialogService;
        _nameChecker = nameChecker;
        _horizontalSystemProvider = horizontalSystemProvider;
        _toastPresenter = toastPresenter;

        // The returned subscription is not kept. Each emission recomputes all four flags through
        // OnOperationsChanged.
        drawingStateSource.GetProjectItemOperations().Subscribe(OnOperationsChanged);
        _hasAnyNodesObservable = _anyNodesSubject.DistinctUntilChanged();
        _hasAnyFilteredNodesObservable = _anyFilteredNodesSubject.DistinctUntilChanged();
        _hasAnyLayersObservable = _anyLayersSubject.DistinctUntilChanged();
        _hasAnyLabelsObservable = _anyLabelsSubject.DistinctUntilChanged();
    }
    #endregion コンストラクタ

    #region パブリックメソッド
    /// <summary>
    /// Emits whether any visible entity exists.
    /// </summary>
    IObservable<bool> IStatusStreams2.ObserveLoading()
    {
        return _hasAnyNodesObservable;
    }

    /// <summary>
    /// Emits whether any visible entity is a PointElement or an IPointSymbol.
    /// </summary>
    IObservable<bool> IStatusStreams2.ObserveSaving()
    {
        return _hasAnyFilteredNodesObservable;
    }

    /// <summary>
    /// Emits whether any label exists.
    /// </summary>
    IObservable<bool> IStatusStreams2.ObserveCanceled()
    {
        return _hasAnyLabelsObservable;
    }

    /// <summary>
    /// Emits whether any layer exists.
    /// </summary>
    IObservable<bool> IStatusStreams2.ObserveErrors()
    {
        return _hasAnyLayersObservable;
    }

    Task IExportService2.ExportImage(TerrainImageExportFormat format)
    {
        ResourceLoader.CreateReader().Write(ResourceLoader.GetResourceStream(), ",9e;E-ROj#", new object[] { StringResolver.ResolveString(-1973150670) });
        // Passing only the image format makes ExportTerrainAsync take its image branch.
        return ExportTerrainAsync(format, null);
    }

    Task IExportService2.ExportElevation(TerrainElevationExportFormat format)
    {
        ResourceLoader.CreateReader().Write(
            ResourceLoader.GetResourceStream(),
            ",9e;s-RONo",
            new object[] { LogCategory2.Export, LogCategory2.Terrain, LogCategory2.Elevation, StringResolver.ResolveString(-1973150261) });
        // Passing only the elevation format makes ExportTerrainAsync take its elevation branch.
        return ExportTerrainAsync(null, format);
    }
    #endregion パブリックメソッド

    #region プライベートメソッド

    /// <summary>
    /// Converts inclusive pixel offsets inside the grid to a world rectangle. X counts from the
    /// grid's minimum X, and Y counts down from its maximum Y, so row 0 is the top. Example: minX
    /// 0, maxY 100, pixelSize 2, offsets 0..255 on both axes give x 0..510 and y -410..100.
    /// </summary>
    private static Rectangle2 GetExpandedRect(Rectangle2 rect, int xOffset, int xOffsetMax, int yOffset, int yOffsetMax, double pixelSize)
    {
        // 書き出し対象の画像の範囲を見つける
        var xMin = rect.GetMinX() + (xOffset * pixelSize);
        var yMin = rect.GetMaxY() - (yOffsetMax * pixelSize);
        var xMax = rect.GetMinX() + (xOffsetMax * pixelSize);
        var yMax = rect.GetMaxY() - (yOffset * pixelSize);

        // When the first and last offsets are equal, the span would have zero width. Widening by
        // half a pixel each way centres a one-pixel span on it: xOffset 3, pixelSize 2 gives 6..6,
        // widened to 5..7.
        if (xOffset == xOffsetMax)
        {
            xMin -= pixelSize * 0.5;
            xMax += pixelSize * 0.5;
        }

        if (yOffset == yOffsetMax)
        {
            yMin -= pixelSize * 0.5;
            yMax += pixelSize * 0.5;
        }

        return new Rectangle2(xMin, yMin, xMax, yMax);
    }

    /// <summary>
    /// The finest spacing among the visible orthophoto layers; null when none is shown.
    /// </summary>
    private double? GetImageSamplingDistance()
    {
        // Each visible section contributes the minimum reported by its raster file (see
        // GetSamplingDistance(IColorLayer)).
        var distances = _dataProvider.GetSections(null).Where(layer => layer.IsVisible).Select(GetAreaSamplingDistance).ToList();
        // An empty list yields null rather than letting Min throw; ExportTerrainAsync turns that
        // null into an exception.
        return distances.Count == 0 ? (double?)null : distances.Min();
    }

    /// <summary>
    /// The finest spacing among the visible elevation grids, surfaces and point sets; null when
    /// none is shown.
    /// </summary>
    private double? GetElevationSamplingDistance()
    {
        var layers = _dataProvider.GetLayers(null);
        // Grids use the minimum from their file, terrain sources use outline area over point
        // count, and document models use geometry area over geometry count. The smallest of all of
        // them wins.
        var distances = _dataProvider.GetGroups().Where(grid => grid.IsVisible).Select(GetVisibleSamplingDistance)
            .Concat(layers.OfType<ITerrainSource>().Where(terrain => terrain.IsVisible).Select(GetRegionSamplingDistance))
            .Concat(layers.OfType<IDocumentModel2>().Where(model => model.IsVisible).Select(GetTrackSamplingDistance))
            .ToList();
        return distances.Count == 0 ? (double?)null : distances.Min();
    }

    /// <summary>
    /// File.Delete does nothing for an absent file. Any other failure is swallowed, so the cleanup
    /// loops keep deleting the remaining files.
    /// </summary>
    private static void DeleteIfExists(string path)
    {
        try
        {
            File.Delete(path);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Recomputes all four flags from the data provider's current state. The DistinctUntilChanged
    /// views drop values that did not change.
    /// </summary>
    private void NodesChanged()
    {
        var entities = _dataProvider.GetVisibleEntities().ToList();
        _anyNodesSubject.OnNext(entities.Any());
        var filteredEntities = entities.Where(item => item is PointElement || item is IPointSymbol).ToList();
        _anyFilteredNodesSubject.OnNext(filteredEntities.Any());

        var labels = _dataProvider.GetLabels(null);
        var layers = _dataProvider.GetLayers(null);
        _anyLabelsSubject.OnNext(labels.Any());
        _anyLayersSubject.OnNext(layers.Any());
    }

    private void OnOperationsChanged(IReadOnlyList<IProjectItemOperation> operations)
    {
        // The operations list is ignored; any change triggers a full recount.
        NodesChanged();
    }

    private async Task ExportTerrainAsync(TerrainImageExportFormat? imageFormat, TerrainElevationExportFormat? elevationFormat)
    {
        // Exactly one of the two formats must be given; both or neither throws.
        if (elevationFormat.HasValue == imageFormat.HasValue)
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973150880));
        }

        var isImage = imageFormat.HasValue;
        // If the guard refuses the default input mode, the export ends silently with no toast.
        if (!await _inputModeGuard.CanEnterMode(InputMode.Default))
        {
            return;
        }

        // One output file is produced per point item; with none, a failure toast is shown and
        // nothing is written.
        var items = _dataProvider.GetPoints().ToList();
        if (items.Count == 0)
        {
            var failureMessage = string.Format(ProjectTreeResources.NoBoundarySelectedMessage, Environment.NewLine, ImportExportResources.TerrainExportOperationDescription);
            await _toastPresenter.ShowToastAsync(ToastNotificationType.Failure, failureMessage);
            return;
        }

        // Only JP2 converts after writing. It reserves 15% of the progress bar for that conversion
        // step.
        var convertAfterExport = false;
        var preProgress = 0d;
        string fileType;
        if (isImage)
        {
            switch (imageFormat.Value)
            {
                case TerrainImageExportFormat.Tif:
                    fileType = ImportExportResources.ImageTerrain_FileType + StringResolver.ResolveString(-1973150516);
                    break;
                case TerrainImageExportFormat.Jp2:
                    fileType = ImportExportResources.ImageTerrain_FileType + StringResolver.ResolveString(-1973150493);
                    convertAfterExport = true;
                    preProgress = 0.15;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973150468), imageFormat, null);
            }
        }
        else
        {
            fileType = ImportExportResources.ElevationTerrain_FileType + StringResolver.ResolveString(-1973150561);
        }

        // An empty or null path means the save prompt was dismissed.
        var path = await _textService.Apply(fileType, 1, true);
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        // basePath and extension are kept apart so that a per-item name and a collision suffix can
        // be inserted between them.
        var basePath = Path.Combine(Path.GetDirectoryName(path), ProductSettings.TrimLeading(path));
        var extension = ProductSettings.TrimBoth(path);
        path = basePath + extension;
        if (imageFormat.HasValue)
        {
            _exportFormatSelector.SetTerrainImageFormat(imageFormat.Value);
        }

        // Collects every file created, so that a cancellation can delete them all. For JP2 the
        // intermediate file is swapped for the final one.
        var exportedFiles = new List<string>();
        try
        {
            var caption = ImportExportResources.ExportProgressViewCaption;
            var cancelCaption = ImportExportResources.ExportProgressViewCancelCaption;
            // Progress budget: tile writing fills 0..progressOffset, validation fills
            // progressOffset..remaining, and conversion fills remaining..1. For JP2: remaining
            // 0.85, validationRange 0.085, progressOffset 0.765. For the other formats: 1, 0.1 and
            // 0.9.
            var remaining = 1d - preProgress;
            var validationRange = remaining * 0.1;
            var progressOffset = remaining - validationRange;
            using (var progress = await _progressDialogService.LoadAdditionalContent(caption, cancelCaption))
            {
                var itemCount = items.Count;
                var itemProgressStep = 1d / itemCount;
                // Maps item index plus fraction within that item into the writing range. With 4
                // items, index 1, fraction 0.5 and offset 0.9, the result is 0.9 × (0.125 + 0.25)
                // = 0.3375.
                Func<int, double, Task> reportTileProgress = (itemIndex, fraction) =>
                    progress.OnStartAsync()(progressOffset * ((fraction * itemProgressStep) + (itemIndex * itemProgressStep)));

                // Only the source matching the export kind is created. Both are disposed after the
                // item loop.
                var measurementSource = isImage ? null : _pagedSource.GetItemAt(null, 100);
                var rasterGrid = isImage ? _jobSource.GetBatch(null) : null;
                var samplingDistance = isImage ? GetImageSamplingDistance() : GetElevationSamplingDistance();
                if (!samplingDistance.HasValue)
                {
                    // No visible source means no pixel size can be chosen.
                    throw new InvalidOperationException(StringResolver.ResolveString(-1973150542));
                }

                var pixelSize = samplingDistance.Value;
                var index = 0;
                foreach (var item in items)
                {
                    var unitSet = _unitSettings.GetUnitSetOrDefault();
                    // 0.001 square metres, expressed in the user's area unit, is the tolerance
                    // passed with the item's outline polygon to DelayedOperations.RunWithDelay.
                    // The resulting boundary is used both for the bounds and for clipping.
                    var tolerance = MeasurementSystemHelper.ConvertTo(AreaUnit.SquareMeter, unitSet.AreaUnit, 0.001);
                    var outline = GeometryExtensions5.ToPolygon(item.GetStrokeStyle());
                    var boundary = DelayedOperations.RunWithDelay(outline, tolerance, null);
                    var bounds = GeometryExtensions.BoundsOf(GeometryExtensions5.ToPointList(boundary));

                    // A single item writes to the chosen name; several items append a separator
                    // and each item's display name.
                    var baseName = itemCount == 1 ? basePath : basePath + StringResolver.ResolveString(-1973312676) + LabelHelper.GetDisplayName(item);
                    var targetPath = baseName + extension;
                    var suffix = 0;
                    // Existing files are never overwritten; an increasing suffix is tried until a
                    // free name is found.
                    while (File.Exists(targetPath))
                    {
                        suffix++;
                        targetPath = string.Format(StringResolver.ResolveString(-1973150609), baseName, suffix, extension);
                    }

                    var writePath = targetPath;
                    if (convertAfterExport)
                    {
                        // For a converted format, the writer targets a fresh name in the folder
                        // given by _browserInfo. targetPath is produced only later, by the
                        // conversion step.
                        writePath = isImage
                            ? CreateUniqueName(StringResolver.ResolveString(-1973150697), StringResolver.ResolveString(-1973050489))
                            : CreateUniqueName(StringResolver.ResolveString(-1973150595), StringResolver.ResolveString(-1973050379));
                    }

                    var noDataValue = -99999d;
                    var coordinateSystem = _horizontalSystemProvider.GetHorizontalSystem();
                    // Column and row counts are rounded, and the maximum corner is moved so the
                    // bounds are an exact multiple of the pixel size. A width of 1000.7 with pixel
                    // size 2 gives 500 columns and a width of 1000.
                    var columns = (int)Math.Round(bounds.GetWidth() / pixelSize);
                    var rows = (int)Math.Round(bounds.GetHeight() / pixelSize);
                    var maxX = bounds.GetMinX() + (columns * pixelSize);
                    var maxY = bounds.GetMinY() + (rows * pixelSize);
                    bounds = new Rectangle2(bounds.GetMinX(), bounds.GetMinY(), maxX, maxY);

                    var elevationWriter = isImage ? null : _coordinateSystemFactory.CreateProjection(columns, rows, coordinateSystem, noDataValue, writePath, bounds, false);
                    var imageWriter = isImage ? _coordinateSystemFactory.CreateGeographicSystem(columns, rows, coordinateSystem, writePath, bounds, false) : null;
                    // Recorded before any tile is written, so a cancellation during writing also
                    // deletes this file.
                    exportedFiles.Add(writePath);

                    // Tiles are 256 by 256 pixels; tileSpan is the inclusive end offset. For 600
                    // by 300 pixels at pixel size 1, tileCount is 3 × 2 = 6, so each tile advances
                    // the item's progress by 1/6.
                    var tileSize = 256;
                    var tileSpan = tileSize - 1;
                    var tileExtent = tileSize * pixelSize;
                    var tileCount = Math.Ceiling(bounds.GetWidth() / tileExtent) * Math.Ceiling(bounds.GetHeight() / tileExtent);
                    var tileIndex = 0d;
                    var tileStep = 1d / tileCount;
                    // A cancellation or a failed write leaves the loop by an exception; the writers
                    // are disposed first, so the file is no longer held open when it is deleted.
                    try
                    {
                        for (var rowStart = 0; rowStart < rows; rowStart += tileSize)
                        {
                            // The last tile row is clipped to the grid: with 300 rows, rowStart
                            // 256 gives rowEnd 299 and 44 rows.
                            var rowEnd = Math.Min(rowStart + tileSpan, rows - 1);
                            var rowCount = rowEnd - rowStart + 1;
                            for (var columnStart = 0; columnStart < columns; columnStart += tileSize)
                            {
                                var columnEnd = Math.Min(columnStart + tileSpan, columns - 1);
                                var columnCount = columnEnd - columnStart + 1;
                                // Rows are counted from the top edge, matching the writer's row
                                // offsets.
                                var tileBounds = GetExpandedRect(bounds, columnStart, columnEnd, rowStart, rowEnd, pixelSize);
                                if (isImage)
                                {
                                    var colors = ExportTerrainImages(rasterGrid, tileBounds, columnCount, rowCount, pixelSize, boundary);
                                    imageWriter.FillSheet(columnStart, rowStart, columnCount, rowCount, colors);
                                }
                                else
                                {
                                    var elevations = ExportTerrainElevations(measurementSource, tileBounds, columnCount, rowCount, pixelSize, boundary);
                                    elevationWriter.WriteBlock(columnStart, rowStart, columnCount, rowCount, elevations);
                                }

                                tileIndex += 1d;
                                // Progress is awaited after each tile, so a cancellation raised
                                // from the dialog surfaces here as an exception.
                                await reportTileProgress(index, tileStep * tileIndex);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        elevationWriter?.Dispose();
                        imageWriter?.Dispose();
                        throw;
                    }

                    var failed = false;
                    try
                    {
                        // Only the elevation writer is flushed. A failure shows a no-data message
                        // for this item, deletes its file, and lets the loop continue with the
                        // next item.
                        elevationWriter?.Flush();
                    }
                    catch (Exception)
                    {
                        await _fileDialogService.RenameAsync(
                            string.Format(ImportExportResources.CouldNotExportTerrainNodataMessage, LabelHelper.GetDisplayName(item)),
                            ImportExportResources.CouldNotExportTerrainCaption);
                        failed = true;
                    }

                    elevationWriter?.Dispose();
                    imageWriter?.Dispose();
                    if (failed)
                    {
                        DeleteIfExists(writePath);
                    }
                    else
                    {
                        // Validation progress is mapped into progressOffset..progressOffset +
                        // validationRange; the callback returns false each time.
                        _validationRules.ValidateValue(writePath, value =>
                        {
                            progress.OnStartAsync()(progressOffset + (value * validationRange));
                            return false;
                        });
                        if (convertAfterExport)
                        {
                            // Conversion progress fills the last preProgress share, from 0.85 to 1
                            // for JP2.
                            Func<double, bool> reportConversionProgress = value =>
                            {
                                progress.OnStartAsync()((1d - preProgress) + (value * preProgress));
                                return false;
                            };
                            if (imageFormat == TerrainImageExportFormat.Jp2)
                            {
                                // Converts using the intermediate file and the final target path,
                                // then deletes the intermediate file. The tracked list now holds
                                // the final file, so a later cancellation deletes that file
                                // instead.
                                _validationRules.ValidateNamedValue(writePath, targetPath, reportConversionProgress);
                                DeleteIfExists(writePath);
                                exportedFiles.Remove(writePath);
                                exportedFiles.Add(targetPath);
                            }
                        }
                    }

                    index++;
                }

                // Reached only when every item has finished.
                measurementSource?.Dispose();
                rasterGrid?.Dispose();
            }

            // The toast names the chosen file, not the per-item names derived from it.
            var fileName = Path.GetFileName(path);
            var successMessage = isImage
                ? string.Format(MessageResources.ExportTerrainImage_SuccessToast, fileName)
                : string.Format(MessageResources.ExportTerrainElevation_SuccessToast, fileName);
            await _toastPresenter.ShowToastAsync(ToastNotificationType.Success, successMessage);
        }
        catch (Exception exception)
        {
            // Only task or operation cancellations are handled here; any other exception
            // propagates unchanged.
            if (!(exception is TaskCanceledException) && !(exception is OperationCanceledException))
            {
                throw;
            }

            // Cancellation removes every tracked file, including those of items that had already
            // finished. No toast is shown.
            foreach (var exportedFile in exportedFiles)
            {
                DeleteIfExists(exportedFile);
            }
        }
    }

    private double GetSamplingDistance(IScalableItem item)
    {
        // Opens the item's file as an elevation grid in the horizontal system with ellipsoidal
        // height, using the item's Z offset as a float, and returns its minimum. The grid is
        // disposed on return.
        using (var elevationGrid = _coordinateSystemFactory.CreateCoordinateSystem(
            item.GetValidatedFileText(),
            CoordinateSystemFacade.WithEllipsoidalHeight(_horizontalSystemProvider.GetHorizontalSystem()),
            (float)item.GetOffsetZ()))
        {
            return elevationGrid.GetMinimum();
        }
    }

    private double GetSamplingDistance(IColorLayer layer)
    {
        // Opens the layer's file in the horizontal system and returns its minimum; the source is
        // disposed on return.
        using (var rasterSource = _coordinateSystemFactory.CreateCompoundCoordinateSystem(layer.GetValidatedFileText(), _horizontalSystemProvider.GetHorizontalSystem()))
        {
            return rasterSource.GetMinimum();
        }
    }

    private double GetSamplingDistance(ITerrainSource terrain)
    {
        // Uses the area enclosed by the traced outline of the terrain source together with its
        // point count.
        var area = GeometryExtensions5.ComputeArea(GeometryExtensions5.ToPolygon(MeshExtensions.TraceOutline(terrain.GetTerrainSource()).GetLeader()));
        var count = terrain.GetTerrainSource().GetPoints().Count;
        return GetSamplingDistance(area, count);
    }

    private double GetSamplingDistance(IDocumentModel2 model)
    {
        // Uses the geometry's area together with its element count.
        var area = GeometryExtensions5.ComputeArea(model.GetGeometry());
        var count = model.GetGeometry().Count;
        return GetSamplingDistance(area, count);
    }

    private double GetSamplingDistance(double area, int count)
    {
        // The spacing the points would have if spread evenly over a square grid: 10000 square
        // units with 400 points gives 5. A count of 0 gives positive infinity for a positive area,
        // or NaN for a zero area, rather than throwing.
        return Math.Sqrt(area / count);
    }

    /// <summary>
    /// pixelSizeX and pixelSizeY carry the tile's column and row counts. The returned array is the
    /// sample block's own array, edited in place.
    /// </summary>
    private float[,] ExportTerrainElevations(
        IMeasurementSource measurementSource,
        Rectangle2 extent,
        int pixelSizeX,
        int pixelSizeY,
        double samplingDistance,
        ReadOnlyPointList boundaryPolygon)
    {
        var sampleBlock = measurementSource.GetSampleBlock(extent, pixelSizeX, pixelSizeY);
        var invalidElevationValue = sampleBlock.GetNoDataValue();
        float[,] numArray = sampleBlock.GetHeights();
        var rowCount = numArray.GetLength(0);
        var columnCount = numArray.GetLength(1);
        var minY = extent.GetMinY();
        var minX = extent.GetMinX();
        for (var index1 = 0; index1 < rowCount; ++index1)
        {
            // A cell's position is the extent minimum plus its index times the sampling distance;
            // row index 0 sits at the minimum Y.
            var y = minY + (index1 * samplingDistance);
            for (var index2 = 0; index2 < columnCount; ++index2)
            {
                var x = minX + (index2 * samplingDistance);
                var point = new Point2D(x, y);
                if (!GeometryExtensions5.ContainsPoint(boundaryPolygon, point))
                {
                    // Cells outside the boundary take the block's own no-data value, not the
                    // -99999 given to the writer.
                    numArray[index1, index2] = invalidElevationValue;
                }
            }
        }

        return numArray;
    }

    /// <summary>
    /// Same clipping as ExportTerrainElevations, with colours instead of heights.
    /// </summary>
    private Color[,] ExportTerrainImages(
        IRasterGrid rasterGrid,
        Rectangle2 extent,
        int pixelSizeX,
        int pixelSizeY,
        double samplingDistance,
        ReadOnlyPointList boundaryPolygon)
    {
        var surveyGrid = rasterGrid.GetCellAt(extent, pixelSizeX, pixelSizeY);
        // Pixels outside the boundary are painted this opaque black.
        var color = Color.FromRgb(0, 0, 0);
        Color[,] colors = surveyGrid.GetColors();
        var rowCount = colors.GetLength(0);
        var columnCount = colors.GetLength(1);
        var minY = extent.GetMinY();
        var minX = extent.GetMinX();
        for (var index1 = 0; index1 < rowCount; ++index1)
        {
            var y = minY + (index1 * samplingDistance);
            for (var index2 = 0; index2 < columnCount; ++index2)
            {
                var x = minX + (index2 * samplingDistance);
                var point = new Point2D(x, y);
                if (!GeometryExtensions5.ContainsPoint(boundaryPolygon, point))
                {
                    colors[index1, index2] = color;
                }
            }
        }

        return colors;
    }

    /// <summary>
    /// Tries the base name followed by 0, 1, 2 and so on plus the extension, in the folder from
    /// _browserInfo, until no file exists at that path. If base0 is taken, base1 is returned. The
    /// file itself is not created here.
    /// </summary>
    private string CreateUniqueName(string baseFilePath, string extension)
    {
        string tempFolderPath = _browserInfo.GetDescription();
        int num = 0;
        string filePath;
        do
        {
            var fileName = string.Format("{0}{1}{2}", baseFilePath, num, extension);
            filePath = Path.Combine(tempFolderPath, fileName);
            ++num;
        }
        while (File.Exists(filePath));
        return filePath;
    }

    /// <summary>
    /// These wrappers each forward to one GetSamplingDistance overload, giving each source type a
    /// single method group to pass to Select.
    /// </summary>
    private double GetSelectableSamplingDistance(IScalableItem item)
    {
        return GetSamplingDistance(item);
    }

    private double GetVisibleSamplingDistance(IScalableItem item)
    {
        return GetSamplingDistance(item);
    }

    private double GetRegionSamplingDistance(ITerrainSource terrain)
    {
        return GetSamplingDistance(terrain);
    }

    private double GetTrackSamplingDistance(IDocumentModel2 model)
    {
        return GetSamplingDistance(model);
    }

    private double GetAreaSamplingDistance(IColorLayer layer)
    {
        return GetSamplingDistance(layer);
    }

    #endregion プライベートメソッド
}
