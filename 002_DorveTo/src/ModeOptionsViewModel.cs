/*
 * Builds terrain volume items and publishes the build modes offered to the view. The constructor
 * subscribes to a current-value stream and two event streams. Each notification rebuilds the mode
 * list and pushes it through a subject that EntriesChanges hands out. The IJobScheduler and
 * IStepRunner members forward to private workflows. BuildSurfacesAsync picks source items and a
 * per-item operation for a mode, and ProcessItemsAsync runs them one at a time under a progress
 * dialog, adding the results to itemCollection as one batch. Stale volumes are recomputed onto
 * existing features through styleWriter, and cut/fill center points are created as new items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using App.Views;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Resources.L10N.Biz;

internal sealed class ModeOptionsViewModel : IJobScheduler,
    IEntryChangeSource,
    IStepRunner
{
    private readonly ICurrentValueSource currentValueSource;
    private readonly IUnitSettings2 unitSettings;
    private readonly IInputModeGuard inputModeGuard;
    private readonly IListSelection listSelection;
    private readonly IDataProvider dataProvider;
    private readonly IStatisticsProvider statisticsProvider;
    private readonly DefaultStyles defaultStyles;
    private readonly IEventStreamProvider eventStreamProvider;
    private readonly IFileDownloader fileDownloader;
    private readonly IItemResolver2 itemResolver;
    private readonly IStyleWriter styleWriter;
    private readonly IItemCollection3 itemCollection;
    private readonly IPagedSource pagedSource;
    private readonly IMaterialPalette materialPalette;
    private readonly IObservableList observableList;
    private readonly IProgressDialogService progressDialogService;
    private readonly IItemFactory itemFactory;
    /// <summary>
    /// Same object as entriesSubject, but typed as IObservable, so EntriesChanges exposes only the
    /// subscribing side.
    /// </summary>
    private readonly IObservable<IEnumerable<KeyValuePair<TerrainBuildMode, string>>> entries;
    /// <summary>
    /// A plain Subject keeps no last value. A subscriber gets only the lists that BuildModeList
    /// publishes after it subscribes. Nothing is published until one of the constructor's streams
    /// fires.
    /// </summary>
    private readonly ISubject<IEnumerable<KeyValuePair<TerrainBuildMode, string>>> entriesSubject = new Subject<IEnumerable<KeyValuePair<TerrainBuildMode, string>>>();

    public ModeOptionsViewModel(ICurrentValueSource currentValueSource,
        IUnitSettings2 unitSettings,
        IInputModeGuard inputModeGuard,
        IListSelection listSelection,
        IPagedSource pagedSource,
        IMaterialPalette materialPalette,
        IObservableList observableList,
        IProgressDialogService progressDialogService,
        IItemFactory itemFactory,
        IStyleWriter styleWriter,
        IItemCollection3 itemCollection,
        IDataProvider dataProvider,
        IStatisticsProvider statisticsProvider,
        DefaultStyles defaultStyles,
        IEventStreamProvider eventStreamProvider,
        IFileDownloader fileDownloader,
        IItemResolver2 itemResolver)
    {
        this.currentValueSource = currentValueSource;
        this.unitSettings = unitSettings;
        this.inputModeGuard = inputModeGuard;
        this.listSelection = listSelection;
        this.dataProvider = dataProvider;
        this.statisticsProvider = statisticsProvider;
        this.defaultStyles = defaultStyles;
        this.pagedSource = pagedSource;
        this.materialPalette = materialPalette;
        this.observableList = observableList;
        this.progressDialogService = progressDialogService;
        this.itemFactory = itemFactory;
        this.eventStreamProvider = eventStreamProvider;
        this.fileDownloader = fileDownloader;
        this.itemResolver = itemResolver;
        this.styleWriter = styleWriter;
        this.itemCollection = itemCollection;

        // The subject is assigned before the subscriptions below, so a stream that fires during
        // construction already has somewhere to publish.
        entries = entriesSubject;

        // A change of current value rebuilds the list, because whether TerrainState is offered
        // depends on the current category. The handler ignores the value itself.
        currentValueSource.CurrentChanges().Subscribe(OnCurrentValueChanged);
        // Name and status changes ignore their payload and only trigger a rebuild. The
        // TerrainState entry also depends on the item count read from eventStreamProvider.
        eventStreamProvider.NameChanges().Subscribe(value => BuildModeList());
        eventStreamProvider.StatusChanges().Subscribe(x => BuildModeList());
    }

    IObservable<IEnumerable<KeyValuePair<TerrainBuildMode, string>>> IEntryChangeSource.EntriesChanges()
    {
        return entries;
    }

    /// <summary>
    /// Starts a surface build for the given mode. aisleSpacingMultiplier becomes a nullable palette
    /// index, and the built items are created as contour sets without run logging.
    /// </summary>
    Task IJobScheduler.ReportProgress(TerrainBuildMode measurementUnitSet, int algorithm, double precision, int aisleSpacingMultiplier)
    {
        return ComputeSurfaceAsync(measurementUnitSet, algorithm, precision, aisleSpacingMultiplier);
    }

    /// <summary>
    /// Starts a build for the given mode with no palette index. Items are created as contour
    /// labels, and each item's run is reported through LogRun.
    /// </summary>
    Task IJobScheduler.ReportStep(TerrainBuildMode measurementUnitSet, int algorithm, double precision)
    {
        return ComputeProfileAsync(measurementUnitSet, algorithm, precision);
    }

    /// <summary>
    /// Recomputes every composite or scoped feature whose record for the current index is missing
    /// or dirty.
    /// </summary>
    Task IJobScheduler.CalculateAll()
    {
        return CalculateVolumesAsync();
    }

    /// <summary>
    /// Forwards the guid to AssignLayer, which writes it as the layer id of the single selected
    /// feature. Nothing is cancelled here.
    /// </summary>
    Task IJobScheduler.Cancel(Guid guid)
    {
        return AssignLayer(guid);
    }

    /// <summary>
    /// Computes cut and fill center points for each composite feature that has a surface or a
    /// reference state.
    /// </summary>
    Task IJobScheduler.Complete()
    {
        return CalculateCutFillAsync();
    }

    /// <summary>
    /// Recomputes one feature's volume for the current index, but only when it has no record yet or
    /// its record is marked dirty.
    /// </summary>
    async Task IStepRunner.RunAsync(HighlightFeature feature, Func<double, Task> progressCallback)
    {
        var record = GridFilterFactory.FindRecord(feature, eventStreamProvider.GetIndex());

        if (record == null || record.IsDirty)
        {
            // With no record, the key is Guid.Empty. ComputeVolumeAsync then finds no record by
            // key unless one carries that key, and it falls back to the feature's surface or
            // reference state.
            var key = record?.GetKey() ?? Guid.Empty;
            await ComputeVolumeAsync(feature, key, progressCallback);
        }
    }

    /// <summary>
    /// Picks the source items and a per-item operation for the mode, then hands both to
    /// ProcessItemsAsync. aisleSpacingMultiplier and narrowStrip arrive positionally in
    /// BuildSurfaceAsync or BuildContoursAsync as elevation and referenceItem. When narrowStrip is
    /// true, the result is a contour set and LogRun is skipped. When it is false, the result is a
    /// contour label and each item's run is logged.
    /// </summary>
    private Task BuildSurfacesAsync(
        TerrainBuildMode measurementUnitSet,
        int algorithm,
        double precision,
        int? aisleSpacingMultiplier,
        bool narrowStrip)
    {
        List<IPropertyProvider> affectedItems;
        Func<IPropertyProvider, Func<double, Task>, Task<HighlightFeature>> calculateVolumeOperation;

        switch (measurementUnitSet)
        {
            case TerrainBuildMode.Surface:
                // Surface mode takes all lines first and then all points, so its operation has to
                // accept both kinds of item.
                affectedItems = dataProvider.GetLines().OfType<IPropertyProvider>().ToList();
                affectedItems.AddRange(dataProvider.GetPoints2());
                calculateVolumeOperation = async (item, progressCallback) =>
                {
                    var startTime = DateTime.UtcNow;
                    HighlightFeature volumeOperation = null;

                    // An item carrying a prebuilt Tin is used directly. Otherwise a stroke-style
                    // provider gets a shape built from its stroke style. An item matching neither
                    // yields null, which ProcessItemsAsync drops.
                    var markerItem = item as IMarkerStyle;

                    if (markerItem != null)
                    {
                        volumeOperation = await BuildSurfaceAsync(
                            markerItem.Tin,
                            markerItem.GetName(),
                            markerItem.GetOrder(),
                            progressCallback,
                            aisleSpacingMultiplier,
                            narrowStrip);
                    }
                    else
                    {
                        var dtmItem = item as IStrokeStyleProvider;

                        if (dtmItem != null)
                        {
                            volumeOperation = await BuildSurfaceAsync(
                                ContourBuilder.BuildShape(dtmItem.GetStrokeStyle()),
                                dtmItem.GetName(),
                                dtmItem.GetOrder(),
                                progressCallback,
                                aisleSpacingMultiplier,
                                narrowStrip);
                        }
                    }

                    if (!narrowStrip)
                    {
                        LogRun(startTime, measurementUnitSet);
                    }

                    return volumeOperation;
                };

                break;

            case TerrainBuildMode.FlatElevation:
                // Only points are used here. The cast below assumes every one implements
                // IStrokeStyleProvider; any other item throws InvalidCastException.
                affectedItems = dataProvider.GetPoints2().OfType<IPropertyProvider>().ToList();
                calculateVolumeOperation = async (item, progressCallback) =>
                {
                    var startTime = DateTime.UtcNow;
                    var dtmItem = (IStrokeStyleProvider)item;
                    // Every vertex keeps its X and Y but takes precision as Z, which the callers
                    // have already converted with LengthToCore. The result is a flat ring at that
                    // height, and it is turned into a shape before building.
                    var tin = ContourBuilder.BuildShape(
                        GeometryExtensions5.BuildRing(
                            dtmItem.GetStrokeStyle().Select(vertex => new Vector32(vertex.X, vertex.Y, precision))));

                    var volumeOperation = await BuildSurfaceAsync(
                        tin,
                        dtmItem.GetName(),
                        dtmItem.GetOrder(),
                        progressCallback,
                        aisleSpacingMultiplier,
                        narrowStrip);

                    if (!narrowStrip)
                    {
                        LogRun(startTime, measurementUnitSet);
                    }

                    return volumeOperation;
                };

                break;

            case TerrainBuildMode.FlatMinimum:
                affectedItems = dataProvider.GetPoints2().OfType<IPropertyProvider>().ToList();
                calculateVolumeOperation = async (item, progressCallback) =>
                {
                    var startTime = DateTime.UtcNow;
                    var dtmItem = (IStrokeStyleProvider)item;
                    // The plane sits at the lowest vertex. For example, vertices with Z 4.2, 3.1
                    // and 5.0 give a flat ring at 3.1. Min throws on a stroke style with no
                    // vertices, so at least one vertex is required.
                    var minimumElevation = dtmItem.GetStrokeStyle().Min(vertex => vertex.Z);
                    var tin = ContourBuilder.BuildShape(
                        GeometryExtensions5.BuildRing(
                            dtmItem.GetStrokeStyle().Select(vertex => new Vector32(vertex.X, vertex.Y, minimumElevation))));

                    var volumeOperation = await BuildSurfaceAsync(
                        tin,
                        dtmItem.GetName(),
                        dtmItem.GetOrder(),
                        progressCallback,
                        aisleSpacingMultiplier,
                        narrowStrip);

                    if (!narrowStrip)
                    {
                        LogRun(startTime, measurementUnitSet);
                    }

                    return volumeOperation;
                };

                break;

            case TerrainBuildMode.TerrainState:
                affectedItems = dataProvider.GetPoints2().OfType<IPropertyProvider>().ToList();
                calculateVolumeOperation = async (item, progressCallback) =>
                {
                    var startTime = DateTime.UtcNow;
                    var dtmItem = (IStrokeStyleProvider)item;
                    // TerrainState passes the plain outline polygon, not a mesh, together with
                    // algorithm. BuildContoursAsync uses algorithm as the index of the second
                    // paged range.
                    var polygon = GeometryExtensions5.ToPolygon(dtmItem.GetStrokeStyle());

                    var volumeOperation = await BuildContoursAsync(
                        algorithm,
                        polygon,
                        dtmItem.GetName(),
                        dtmItem.GetOrder(),
                        progressCallback,
                        aisleSpacingMultiplier,
                        narrowStrip);

                    if (!narrowStrip)
                    {
                        LogRun(startTime, measurementUnitSet);
                    }

                    return volumeOperation;
                };

                break;

            default:
                // Any mode outside the four handled cases throws before any item is touched or any
                // dialog is opened.
                throw new ArgumentOutOfRangeException(
                    StringResolver.ResolveString(-1973155864),
                    measurementUnitSet,
                    null);
        }

        // The operation is only defined here; it does not run until ProcessItemsAsync calls it
        // once per item.
        return ProcessItemsAsync(affectedItems, calculateVolumeOperation);
    }

    /// <summary>
    /// Reports one build run by starting a HostBridge session that carries the mode name and the
    /// elapsed milliseconds. The session uses the original start time. Modes outside the four
    /// listed throw ArgumentOutOfRangeException.
    /// </summary>
    private void LogRun(DateTime start, TerrainBuildMode measurementUnitSet)
    {
        string unitSetName;

        switch (measurementUnitSet)
        {
            case TerrainBuildMode.Surface:
                unitSetName = StringResolver.ResolveString(-1973155841);
                break;

            case TerrainBuildMode.FlatElevation:
                unitSetName = StringResolver.ResolveString(-1973155967);
                break;

            case TerrainBuildMode.FlatMinimum:
                unitSetName = StringResolver.ResolveString(-1973155942);
                break;

            case TerrainBuildMode.TerrainState:
                unitSetName = StringResolver.ResolveString(-1973155927);
                break;

            default:
                throw new ArgumentOutOfRangeException(
                    StringResolver.ResolveString(-1973156027),
                    measurementUnitSet,
                    null);
        }

        // Elapsed time is measured when LogRun is called, right after one item's build. It covers
        // that item's download and item creation, but not the batch add in ProcessItemsAsync.
        var elapsedTime = DateTime.UtcNow - start;
        var elapsedTimeInMilliseconds = elapsedTime.TotalMilliseconds;

        // Each metric has its name set before its value, and both go into the list passed as the
        // session's runtime information.
        var unitSetEntry = new MetricEntry<string>();
        unitSetEntry.Name = StringResolver.ResolveString(-1973156024);
        unitSetEntry.SetValue(unitSetName);

        var elapsedTimeEntry = new MetricEntry<double>();
        elapsedTimeEntry.Name = StringResolver.ResolveString(-1973042945);
        elapsedTimeEntry.SetValue(elapsedTimeInMilliseconds);

        var runtimeInfo = new List<IReportEntry>
        {
            unitSetEntry,
            elapsedTimeEntry
        };

        HostBridge.BeginSession(StringResolver.ResolveString(-1973155986), string.Empty, ApplicationInfo.Application, start, runtimeInfo, false);
    }

    /// <summary>
    /// Runs the operation over the items in order under one progress dialog. Non-null results are
    /// collected and added to itemCollection together once every item has finished.
    /// </summary>
    private async Task ProcessItemsAsync(
        IReadOnlyList<IPropertyProvider> items,
        Func<IPropertyProvider, Func<double, Task>, Task<HighlightFeature>> calculateVolumeOperation)
    {
        // An empty list returns before any progress dialog is opened.
        if (!items.Any())
        {
            return;
        }

        var progressViewCaption = VolumeOperationsResources.VolumeCalculationProgressViewCaption;
        var progressViewCancelCaption = VolumeOperationsResources.VolumeCalculationProgressViewCancelCaption;
        var progressView = await progressDialogService.LoadAdditionalContent(progressViewCaption, progressViewCancelCaption);

        // Cancellation arrives as OperationCanceledException, and TaskCanceledException derives
        // from it. It ends the batch without error. Other exceptions propagate to the caller.
        try
        {
            using (progressView)
            {
                // Each item owns an equal share of the bar. With 4 items, each share is 0.25.
                var completedPercentagePerItem = 1.0 / items.Count;
                var itemsWithVolumeOperations = new List<IPropertyProvider>();

                // Observable-list changes are deferred for the whole loop. Results are gathered
                // locally and added to itemCollection only after the deferral ends.
                using (observableList.DeferChanges())
                {
                    for (var i = 0; i < items.Count; i++)
                    {
                        var completedPercentageSinceStart = i * completedPercentagePerItem;

                        // Maps the item's own fraction onto the overall bar. With 4 items, item
                        // index 2 reporting 0.5 gives 0.5 + 0.25 × 0.5 = 0.625. The start value is
                        // declared inside the loop, so each callback captures its own value.
                        Func<double, Task> progressCallback = percentage =>
                        {
                            return progressView.OnStartAsync()(
                                completedPercentageSinceStart + (completedPercentagePerItem * percentage));
                        };

                        // Items are awaited strictly one after another. A null result, from an
                        // unmatched item in Surface mode, is skipped.
                        var volumeOperation = await calculateVolumeOperation(items[i], progressCallback);

                        if (volumeOperation != null)
                        {
                            itemsWithVolumeOperations.Add(volumeOperation);
                        }
                    }
                }

                // This runs only after the loop completes. A cancellation partway through leaves
                // out every item built so far.
                itemCollection.AddRange(itemsWithVolumeOperations);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Computes statistics inside the polygon between the base layer (paged item for null) and the
    /// paged layer at interpolationMode. It wraps them in a new record and creates either a contour
    /// set or a contour label from it.
    /// </summary>
    private async Task<HighlightFeature> BuildContoursAsync(
        int interpolationMode,
        ReadOnlyPointList polygon,
        string name,
        int? swatheOffset = null,
        Func<double, Task> progressCallback = null,
        int? elevation = null,
        bool referenceItem = false)
    {
        SampleStatistics statistics;

        // The merged range exists only while the statistics are downloaded. It is disposed before
        // the record is built from the returned values.
        using (var range = itemResolver.Merge(
            pagedSource.GetItemAt(null, 100),
            pagedSource.GetItemAt(interpolationMode, 100),
            polygon))
        {
            statistics = await fileDownloader.DownloadFile(polygon, range, progressCallback);
        }

        // The record pairs the current index with interpolationMode and gets a fresh Guid as its
        // key. Its dirty flag starts false.
        var flightLineNumbering = new MeasurementRecord2(
            eventStreamProvider.GetIndex(),
            interpolationMode,
            statistics.GetTolerance(),
            statistics.GetMinimum(),
            statistics.GetMaximum(),
            statistics.GetAverage(),
            statistics.GetThreshold(),
            statistics.GetScale(),
            false,
            Guid.NewGuid());

        var flightLineNumberingCollection = new List<MeasurementRecord2> {flightLineNumbering};

        // A reference item becomes a contour set that carries the elevation and the polygon, with
        // no display bounds.
        if (referenceItem)
        {
            return itemFactory.CreateContourSet(
                name,
                swatheOffset,
                listSelection.GetSelectedCount(),
                eventStreamProvider.GetIndex(),
                true,
                elevation,
                flightLineNumberingCollection,
                false,
                false,
                null,
                polygon,
                interpolationMode,
                null,
                null);
        }
        else
        {
            // Bounds form a box centred on zero. For example, a maximum of -12 with a threshold of
            // 8 gives halfWidth 8, and an average of 3 with a scale of 5 gives halfHeight 5. The
            // box then runs from (-8, -5) to (8, 5).
            var halfWidth = Math.Min(Math.Abs(statistics.GetMaximum()), statistics.GetThreshold());
            var halfHeight = Math.Max(Math.Abs(statistics.GetAverage()), statistics.GetScale());
            double left = -halfWidth;
            double bottom = -halfHeight;
            double right = halfWidth;
            double top = halfHeight;
            // The distinct count from statisticsProvider is passed in the label's transparency
            // position.
            var sketchItemTransparency = statisticsProvider.GetDistinctCount();

            return itemFactory.CreateContourLabel(
                name,
                swatheOffset,
                listSelection.GetSelectedCount(),
                eventStreamProvider.GetIndex(),
                true,
                sketchItemTransparency,
                polygon,
                0.5f,
                SurveyDefaults.GetYellow(),
                SurveyDefaults.GetRed(),
                left,
                bottom,
                SurveyDefaults.GetCyan(),
                SurveyDefaults.GetBlue(),
                right,
                top,
                flightLineNumberingCollection,
                false,
                false,
                false,
                interpolationMode,
                null,
                null,
                null,
                SurveyDefaults.GetUnitFactor(unitSettings.GetUnitSet().Value.LengthUnit));
        }
    }

    /// <summary>
    /// Computes statistics between the base layer and a given surface over the surface's outline.
    /// It then creates a contour set or a contour label that also carries the surface itself.
    /// </summary>
    private async Task<HighlightFeature> BuildSurfaceAsync(
        Surface2 volumeOperationData,
        string name,
        int? swatheOffset = null,
        Func<double, Task> progressCallback = null,
        int? elevation = null,
        bool referenceItem = false)
    {
        // The leader of the traced mesh outline becomes the polygon. That polygon clips the merged
        // range and is stored on the created item.
        var outline = MeshExtensions.TraceOutline(volumeOperationData);
        var polygon = GeometryExtensions5.ToPolygon(outline.GetLeader());
        // The key is created up front so the record built inside the using block can take it.
        var guid = Guid.NewGuid();

        MeasurementRecord2 flightLineNumbering;

        // Unlike BuildContoursAsync, the second range here comes from resolving the surface rather
        // than from a paged layer.
        using (var range = itemResolver.Merge(
            pagedSource.GetItemAt(null, 100),
            itemResolver.Resolve(volumeOperationData),
            polygon))
        {
            var statistics = await fileDownloader.DownloadFile(polygon, range, progressCallback);

            // The second index is null because no paged layer is involved. The record is built
            // inside the using block, while the range is still alive.
            flightLineNumbering = new MeasurementRecord2(
                eventStreamProvider.GetIndex(),
                null,
                statistics.GetTolerance(),
                statistics.GetMinimum(),
                statistics.GetMaximum(),
                statistics.GetAverage(),
                statistics.GetThreshold(),
                statistics.GetScale(),
                false,
                guid);
        }

        if (referenceItem)
        {
            return itemFactory.CreateContourSet(
                name,
                swatheOffset,
                listSelection.GetSelectedCount(),
                eventStreamProvider.GetIndex(),
                true,
                elevation,
                new List<MeasurementRecord2> {flightLineNumbering},
                false,
                false,
                volumeOperationData,
                polygon,
                null,
                null,
                null);
        }
        else
        {
            // These bounds are read back from the record's getters instead of straight from the
            // statistics. They still form a box centred on zero, using the same min/max rule as
            // BuildContoursAsync.
            var halfWidth = Math.Min(
                Math.Abs(flightLineNumbering.GetZ()),
                flightLineNumbering.GetHeight());

            var halfHeight = Math.Max(
                Math.Abs(flightLineNumbering.GetWidth()),
                flightLineNumbering.GetDepth());

            double left = -halfWidth;
            double bottom = -halfHeight;
            double right = halfWidth;
            double top = halfHeight;

            return itemFactory.CreateContourLabel(
                name,
                swatheOffset,
                listSelection.GetSelectedCount(),
                eventStreamProvider.GetIndex(),
                true,
                statisticsProvider.GetDistinctCount(),
                polygon,
                0.5f,
                SurveyDefaults.GetYellow(),
                SurveyDefaults.GetRed(),
                left,
                bottom,
                SurveyDefaults.GetCyan(),
                SurveyDefaults.GetBlue(),
                right,
                top,
                new List<MeasurementRecord2> {flightLineNumbering},
                false,
                false,
                false,
                null,
                volumeOperationData,
                null,
                null,
                SurveyDefaults.GetUnitFactor(unitSettings.GetUnitSet().Value.LengthUnit));
        }
    }

    /// <summary>
    /// Finds the first record for a pair of indices in either order. &amp;&amp; binds tighter than
    /// ||, so a record (a, b) matches both (a, b) and (b, a). It returns null when nothing matches.
    /// </summary>
    private MeasurementRecord2 FindMatchingRecord(HighlightFeature feature, int unitSet, int? elevation)
    {
        return feature.GetRecords().FirstOrDefault(record =>
            record.GetFirstIndex() == unitSet && record.GetSecondIndex() == elevation ||
            record.GetFirstIndex() == elevation && record.GetSecondIndex() == unitSet);
    }

    /// <summary>
    /// Recomputes one feature's volume for the current index and writes the result back onto the
    /// feature through styleWriter. The comparison target is either another paged layer (elevation)
    /// or the feature's own surface.
    /// </summary>
    private async Task ComputeVolumeAsync(HighlightFeature feature, Guid key, Func<double, Task> progressCallback)
    {
        // The key picks the record whose partner index should be reused as the comparison layer.
        var existingRecord = feature.GetRecords().FirstOrDefault(record => record.GetKey() == key);
        int? elevation = null;

        if (existingRecord != null)
        {
            var unitSet = eventStreamProvider.GetIndex();
            // The elevation is whichever index of the stored pair is not the current one. For
            // example, with current index 3, a record (3, 7) gives 7, and a record (7, 3) also
            // gives 7.
            elevation = unitSet == existingRecord.GetSecondIndex()
                ? existingRecord.GetFirstIndex()
                : existingRecord.GetSecondIndex();
        }
        else if (!feature.HasSurface())
        {
            // With no key match and no surface, the feature's reference state becomes the
            // comparison layer. With a surface, elevation stays null unless a key match supplied
            // it.
            elevation = feature.GetReferenceStateId();
        }

        // With neither a surface nor an elevation, nothing can be compared, so the feature is left
        // untouched.
        if (!feature.HasSurface() && !elevation.HasValue)
        {
            return;
        }

        try
        {
            using (observableList.DeferChanges())
            {
                // The record matching the current index and elevation, in either order, decides
                // below whether to skip, replace or create a record.
                var flightLineNumbering = FindMatchingRecord(feature, eventStreamProvider.GetIndex(), elevation);
                MeasurementRecord2 flightLineNumberingTry = null;
                Guid? newFlightLineNumberingGuidTry = null;

                // The download runs on a thread-pool task. The locals it assigns are read only
                // after this await has completed.
                await Task.Run(async () =>
                {
                    var guid = Guid.NewGuid();

                    if (flightLineNumbering != null)
                    {
                        // A clean matching record is already current. Returning here leaves
                        // flightLineNumberingTry null, so nothing is written afterwards.
                        if (!flightLineNumbering.IsDirty)
                        {
                            return;
                        }

                        // A dirty record is replaced under its existing key, so the rewritten
                        // record keeps the same identity.
                        newFlightLineNumberingGuidTry = flightLineNumbering.GetKey();
                        guid = flightLineNumbering.GetKey();
                    }

                    // elevation always has a value on the no-surface branch, because of the early
                    // return above.
                    var targetRange = !feature.HasSurface()
                        ? pagedSource.GetItemAt(elevation.Value, 100)
                        : itemResolver.Resolve(feature.GetSurface());

                    using (var range = itemResolver.Merge(
                        pagedSource.GetItemAt(null, 100),
                        targetRange,
                        feature.GetOutline()))
                    {
                        var statistics = await fileDownloader.DownloadFile(
                            feature.GetOutline(),
                            range,
                            progressCallback);

                        // The new record stores the current index and the elevation as its pair.
                        // That lets FindMatchingRecord and the key lookup find it on the next run.
                        flightLineNumberingTry = new MeasurementRecord2(
                            eventStreamProvider.GetIndex(),
                            elevation,
                            statistics.GetTolerance(),
                            statistics.GetMinimum(),
                            statistics.GetMaximum(),
                            statistics.GetAverage(),
                            statistics.GetThreshold(),
                            statistics.GetScale(),
                            false,
                            guid);
                    }
                });

                // When an existing record was replaced, its key is set as the feature's layer id
                // first. The new record is then written as the layer source.
                if (flightLineNumberingTry != null)
                {
                    if (newFlightLineNumberingGuidTry.HasValue)
                    {
                        styleWriter.SetLayerId(feature, newFlightLineNumberingGuidTry.Value);
                    }

                    styleWriter.SetLayerSource(feature, flightLineNumberingTry);
                }
            }
        }
        catch (Exception exception) when (
            exception is TaskCanceledException || exception is OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Publishes the modes the view may offer. The first three are always present. TerrainState is
    /// appended only under the conditions below.
    /// </summary>
    private void BuildModeList()
    {
        var availableUnitSets = new List<KeyValuePair<TerrainBuildMode, string>>
        {
            new KeyValuePair<TerrainBuildMode, string>(TerrainBuildMode.Surface, DorveTo.Core.Resources.L10N.Common.StringResources._3DSurface),
            new KeyValuePair<TerrainBuildMode, string>(TerrainBuildMode.FlatElevation, DorveTo.Core.Resources.L10N.Common.StringResources.Flat),
            new KeyValuePair<TerrainBuildMode, string>(TerrainBuildMode.FlatMinimum, DorveTo.Core.Resources.L10N.Common.StringResources.FlatMinimum)
        };

        // TerrainState needs a category that includes the current position: mandatory, or current
        // position or centerline.
        var currentPositionIsAvailable = currentValueSource.GetCurrent() == LogCategory2.CurrentPositionMandatory ||
                                         currentValueSource.GetCurrent() == LogCategory2.CurrentPositionOrCenterline;

        // More than two items are required. With exactly two items, TerrainState is not offered.
        var hasAtLeastOneStateInformation =
            eventStreamProvider.GetItems().Count > 2;

        if (currentPositionIsAvailable && hasAtLeastOneStateInformation)
        {
            availableUnitSets.Add(
                new KeyValuePair<TerrainBuildMode, string>(
                    TerrainBuildMode.TerrainState,
                    DorveTo.Core.Resources.L10N.Common.StringResources.TerrainState));
        }

        // Each call publishes a new list, even when its content is unchanged from the previous
        // one.
        entriesSubject.OnNext(availableUnitSets);
    }

    private void OnCurrentValueChanged(LogCategory2 _)
    {
        BuildModeList();
    }

    /// <summary>
    /// Checks categories, then builds every item for the mode as contour sets tied to a palette
    /// index.
    /// </summary>
    private async Task ComputeSurfaceAsync(
        TerrainBuildMode measurementUnitSet,
        int algorithm,
        double precision,
        int aisleSpacingMultiplier)
    {
        // Before anything else, hands the resource stream, a fixed key, the three categories and a
        // resolved string to a new reader's Write. TerrainState repeats this with only the two
        // current-position categories.
        ResourceLoader.CreateReader().Write(
            ResourceLoader.GetResourceStream(),
            ",9e;s-RONo",
            new object[]
            {
                LogCategory2.CenterlineMandatory,
                LogCategory2.CurrentPositionMandatory,
                LogCategory2.CurrentPositionOrCenterline,
                StringResolver.ResolveString(-1973156319)
            });

        if (measurementUnitSet == TerrainBuildMode.TerrainState)
        {
            ResourceLoader.CreateReader().Write(
                ResourceLoader.GetResourceStream(),
                ",9e:Z-RQAN",
                new object[]
                {
                    LogCategory2.CurrentPositionMandatory,
                    LogCategory2.CurrentPositionOrCenterline,
                    StringResolver.ResolveString(-1973156319)
                });
        }

        // Nothing is built unless the guard allows entering the default input mode.
        if (await inputModeGuard.CanEnterMode(InputMode.Default))
        {
            // The same nullable index is stored in materialPalette and passed on, and it ends up
            // in the created items' elevation position.
            var index = Sentinels.ToNullable(aisleSpacingMultiplier);
            materialPalette.SetIndex(index);
            // Precision is converted with LengthToCore before use. narrowStrip true means contour
            // sets are created and LogRun is skipped.
            await BuildSurfacesAsync(measurementUnitSet, algorithm, unitSettings.LengthToCore(precision), index, true);
        }
    }

    /// <summary>
    /// Checks the current-position categories, then builds every item for the mode as contour
    /// labels, logging each run.
    /// </summary>
    private async Task ComputeProfileAsync(
        TerrainBuildMode measurementUnitSet,
        int algorithm,
        double precision)
    {
        ResourceLoader.CreateReader().Write(
            ResourceLoader.GetResourceStream(),
            ",9e:Z-RQAN",
            new object[]
            {
                LogCategory2.CurrentPositionMandatory,
                LogCategory2.CurrentPositionOrCenterline,
                StringResolver.ResolveString(-1973156347)
            });

        if (await inputModeGuard.CanEnterMode(InputMode.Default))
        {
            // A null index and narrowStrip false make BuildSurfacesAsync create contour labels and
            // report each item through LogRun.
            await BuildSurfacesAsync(
                measurementUnitSet,
                algorithm,
                unitSettings.LengthToCore(precision),
                null,
                false);
        }
    }

    /// <summary>
    /// Recomputes stale volumes for every composite and scoped feature, one feature at a time,
    /// under a progress dialog.
    /// </summary>
    private async Task CalculateVolumesAsync()
    {
        ResourceLoader.CreateReader().Write(
            ResourceLoader.GetResourceStream(),
            ",9e;s-RONo",
            new object[]
            {
                LogCategory2.CenterlineMandatory,
                LogCategory2.CurrentPositionMandatory,
                LogCategory2.CurrentPositionOrCenterline,
                StringResolver.ResolveString(-1973155892)
            });

        if (!await inputModeGuard.CanEnterMode(InputMode.Default))
        {
            return;
        }

        // Composite items are listed before scoped items. Both come from the same GetBaseItems
        // call.
        var drawingItems = new List<HighlightFeature>();
        drawingItems.AddRange(itemCollection.GetBaseItems().OfType<ICompositeItem>().ToList());
        drawingItems.AddRange(itemCollection.GetBaseItems().OfType<IScopedItem>().ToList());

        if (!drawingItems.Any())
        {
            return;
        }

        var pendingItems = new List<(HighlightFeature Feature, Guid Key)>();

        foreach (var drawingItem in drawingItems)
        {
            // A feature qualifies when the current category includes the current position or when
            // it has its own surface. Only features whose record for the current index is missing
            // or dirty are then queued.
            if (currentValueSource.GetCurrent() == LogCategory2.CurrentPositionOrCenterline ||
                currentValueSource.GetCurrent() == LogCategory2.CurrentPositionMandatory ||
                drawingItem.HasSurface())
            {
                var record = GridFilterFactory.FindRecord(drawingItem, eventStreamProvider.GetIndex());
                var key = record?.GetKey() ?? Guid.Empty;

                if (record == null || record.IsDirty)
                {
                    pendingItems.Add((drawingItem, key));
                }
            }
        }

        // Returning here avoids opening a progress dialog when every record is already current.
        if (pendingItems.Count == 0)
        {
            return;
        }

        var progressView = await progressDialogService.LoadAdditionalContent(
            VolumeOperationsResources.VolumeCalculationProgressViewCaption,
            VolumeOperationsResources.VolumeCalculationProgressViewCancelCaption);

        // Deferral wraps the dialog's whole lifetime. Each ComputeVolumeAsync nests its own
        // deferral and swallows its own cancellation, so a cancelled item lets the loop move on to
        // the next one.
        using (observableList.DeferChanges())
        {
            using (progressView)
            {
                // With 3 pending items, item index 1 reporting 0.4 maps to 1/3 + 0.4 × 1/3 ≈ 0.467
                // on the overall bar.
                var completedPercentagePerItem = 1.0 / pendingItems.Count;

                for (var i = 0; i < pendingItems.Count; i++)
                {
                    var completedPercentageSinceStart = completedPercentagePerItem * i;

                    Func<double, Task> progressCallback = percentage =>
                    {
                        return progressView.OnStartAsync()(
                            completedPercentageSinceStart + (percentage * completedPercentagePerItem));
                    };

                    await ComputeVolumeAsync(
                        pendingItems[i].Feature,
                        pendingItems[i].Key,
                        progressCallback);
                }
            }
        }
    }

    /// <summary>
    /// Writes the guid as the layer id of the selected feature. It completes synchronously and
    /// returns a finished task.
    /// </summary>
    private Task AssignLayer(Guid positionSetGuid)
    {
        // An empty guid leaves everything unchanged.
        if (positionSetGuid == Guid.Empty)
        {
            return Task.CompletedTask;
        }

        // The write happens only when exactly one entry is returned and its SelectedItem is a
        // HighlightFeature. Zero entries, several entries or another item type change nothing.
        var selectedItems = itemCollection.GetItems().ToList();

        if (selectedItems.Count == 1)
        {
            var selectedVolumeOperation = selectedItems[0].SelectedItem as HighlightFeature;

            if (selectedVolumeOperation != null)
            {
                styleWriter.SetLayerId(selectedVolumeOperation, positionSetGuid);
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// For each composite feature, computes the centers of cut and fill against its surface or
    /// reference state, and adds them as new point items in one batch.
    /// </summary>
    private async Task CalculateCutFillAsync()
    {
        ResourceLoader.CreateReader().Write(
            ResourceLoader.GetResourceStream(),
            ",9e:Z-RQAN",
            new object[]
            {
                LogCategory2.CurrentPositionMandatory,
                LogCategory2.CurrentPositionOrCenterline,
                StringResolver.ResolveString(-1973156165)
            });

        if (!await inputModeGuard.CanEnterMode(InputMode.Default))
        {
            return;
        }

        // Only composite items are considered here, unlike CalculateVolumesAsync, which also takes
        // scoped items.
        var drawingItems = itemCollection.GetBaseItems().OfType<ICompositeItem>().ToList();
        if (drawingItems.Count == 0)
        {
            return;
        }

        var progressViewCaption = VolumeOperationsResources.VolumeCalculationProgressViewCaption;
        var progressViewCancelCaption = VolumeOperationsResources.VolumeCalculationProgressViewCancelCaption;
        var progressView = await progressDialogService.LoadAdditionalContent(progressViewCaption, progressViewCancelCaption);

        try
        {
            using (progressView)
            {
                var createdItems = new List<IPropertyProvider>();
                // Progress shares are based on all composite items, including any that are skipped
                // below. A skipped item's share is simply never reported.
                var completedPercentagePerItem = 1.0 / drawingItems.Count;

                using (observableList.DeferChanges())
                {
                    for (var i = 0; i < drawingItems.Count; i++)
                    {
                        HighlightFeature feature = drawingItems[i];
                        var outline = feature.GetOutline();
                        var completedPercentageSinceStart = i * completedPercentagePerItem;

                        Func<double, Task> progressCallback = percentage =>
                        {
                            return progressView.OnStartAsync()(
                                completedPercentageSinceStart + (completedPercentagePerItem * percentage));
                        };

                        Vector32? centerOfCut = null;
                        Vector32? centerOfFill = null;

                        // A feature with neither a surface nor a reference state has nothing to
                        // compare against. It is skipped without timing or logging.
                        if (feature.GetSurface() == null && !feature.GetReferenceStateId().HasValue)
                        {
                            continue;
                        }

                        var startTime = DateTime.UtcNow;

                        // Both ranges are created and disposed inside the background task.
                        // DownloadRange returns the cut center as its first value and the fill
                        // center as its second, and either may be absent.
                        await Task.Run(async () =>
                        {
                            using (var baseRange = pagedSource.GetItemAt(null, 100))
                            {
                                var targetRange = feature.GetSurface() == null
                                    ? pagedSource.GetItemAt(feature.GetReferenceStateId().Value, 100)
                                    : itemResolver.Resolve(feature.GetSurface());

                                using (targetRange)
                                {
                                    var centers = await fileDownloader.DownloadRange(
                                        outline,
                                        baseRange,
                                        targetRange,
                                        progressCallback);

                                    centerOfCut = centers.Item1;
                                    centerOfFill = centers.Item2;
                                }
                            }
                        });

                        // Nested deferral for creating the points. Both points use the default
                        // symbol color, shape and size.
                        using (observableList.DeferChanges())
                        {
                            var pointColor = defaultStyles.PointSymbolColor;
                            var pointShape = defaultStyles.PointSymbolShape;
                            var pointSize = defaultStyles.PointSymbolSize;

                            if (centerOfCut.HasValue)
                            {
                                var cutPoint = itemFactory.CreatePointStyle(
                                    VolumeOperationsResources.CenterOfCutDescriptor,
                                    null,
                                    listSelection.GetSelectedCount(),
                                    eventStreamProvider.GetIndex(),
                                    true,
                                    centerOfCut.Value,
                                    pointShape,
                                    pointSize,
                                    pointColor,
                                    false,
                                    false,
                                    false,
                                    null,
                                    null);

                                // A factory result of null is not collected, so only created
                                // points reach itemCollection.
                                if (cutPoint != null)
                                {
                                    createdItems.Add(cutPoint);
                                }
                            }

                            if (centerOfFill.HasValue)
                            {
                                var fillPoint = itemFactory.CreatePointStyle(
                                    VolumeOperationsResources.CenterOfFillDescriptor,
                                    null,
                                    listSelection.GetSelectedCount(),
                                    eventStreamProvider.GetIndex(),
                                    true,
                                    centerOfFill.Value,
                                    pointShape,
                                    pointSize,
                                    pointColor,
                                    false,
                                    false,
                                    false,
                                    null,
                                    null);

                                if (fillPoint != null)
                                {
                                    createdItems.Add(fillPoint);
                                }
                            }
                        }

                        // The measured time covers the download and the point creation for this
                        // one feature. One HostBridge session is started per processed feature.
                        var elapsedTime = DateTime.UtcNow - startTime;
                        var elapsedTimeInMilliseconds = elapsedTime.TotalMilliseconds;

                        var elapsedTimeEntry = new MetricEntry<double>();
                        elapsedTimeEntry.Name = StringResolver.ResolveString(-1973042945);
                        elapsedTimeEntry.SetValue(elapsedTimeInMilliseconds);

                        var runtimeInfo = new List<IReportEntry> {elapsedTimeEntry};

                        HostBridge.BeginSession(StringResolver.ResolveString(-1973156256), string.Empty, ApplicationInfo.Application, startTime, runtimeInfo, false);
                    }

                    // The points are added inside the outer deferral once the loop ends. A
                    // cancellation exits through the catch first, so points from features that had
                    // already finished are dropped.
                    itemCollection.AddRange(createdItems);
                }
            }
        }
        catch (Exception exception) when (
            exception is TaskCanceledException || exception is OperationCanceledException)
        {
        }
    }
}
