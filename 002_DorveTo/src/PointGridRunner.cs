/*
 * Generates sets of points inside each boundary that the data provider returns, in one of four
 * grid kinds, and reports which kinds are available through IEnumValueProvider. SetEnumBounds
 * checks the input mode and converts the intervals. It then picks a generator for the kind and
 * opens a progress dialog. For each boundary it builds add and remove callbacks that create or
 * update one point symbol on the scheduler. Each generator streams its points through
 * ApplyItemAsync, which collects them and hands them to the callbacks in batches whenever the
 * shared one-second timer in _batchTimerTask has run out. A final call passes on whatever is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

internal sealed class PointGridRunner : IEnumValueProvider
{
    private readonly ICurrentValueSource _currentValueSource;
    private readonly IUnitSettings2 _unitSettings;
    private readonly IInputModeGuard _inputModeGuard;
    private readonly IPagedSource _pagedSource;
    private readonly IListSelection _listSelection;
    private readonly IPointGenerator _pointGenerator;
    private readonly IFileDialogService _fileDialogService;
    private readonly IProjectItemNamer _projectItemNamer;
    private readonly IAsyncNameChecker _asyncNameChecker;
    private readonly IStyleWriter _styleWriter;
    private readonly IProgressDialogService _progressDialogService;
    private readonly IDataProvider _dataProvider;
    private readonly IMovementRunner _movementRunner;
    private readonly IGridCalculator _gridCalculator;
    private readonly IToastPresenter _toastPresenter;
    private readonly IEntityFactory _entityFactory;
    private readonly IObservableList _observableList;
    /// <summary>
    /// Every emission from CurrentChanges becomes true, so this never emits false; subscribers use
    /// it as a signal to load the kind list again.
    /// </summary>
    private readonly IObservable<bool> _canRun;
    /// <summary>
    /// Starts as an already completed task, so IsBatchTimerElapsed is true until a generator calls
    /// RestartBatchTimer; all generators share this one field.
    /// </summary>
    private Task _batchTimerTask = Task.CompletedTask;

    public PointGridRunner(
        ICurrentValueSource currentValueSource,
        IUnitSettings2 unitSettings,
        IInputModeGuard inputModeGuard,
        IPagedSource pagedSource,
        IListSelection listSelection,
        IPointGenerator pointGenerator,
        IFileDialogService fileDialogService,
        IProjectItemNamer projectItemNamer,
        IAsyncNameChecker asyncNameChecker,
        IObservableList observableList,
        IStyleWriter styleWriter,
        IProgressDialogService progressDialogService,
        IDataProvider dataProvider,
        IMovementRunner movementRunner,
        IGridCalculator gridCalculator,
        IToastPresenter toastPresenter,
        IEntityFactory entityFactory)
    {
        _currentValueSource = currentValueSource;
        _unitSettings = unitSettings;
        _inputModeGuard = inputModeGuard;
        _pagedSource = pagedSource;
        _listSelection = listSelection;
        _pointGenerator = pointGenerator;
        _fileDialogService = fileDialogService;
        _projectItemNamer = projectItemNamer;
        _asyncNameChecker = asyncNameChecker;
        _observableList = observableList;
        _styleWriter = styleWriter;
        _progressDialogService = progressDialogService;
        _dataProvider = dataProvider;
        _movementRunner = movementRunner;
        _gridCalculator = gridCalculator;
        _toastPresenter = toastPresenter;
        _entityFactory = entityFactory;
        _canRun =
            Observable
                .Select(
                    _currentValueSource.CurrentChanges(),
                    value => true);
    }

    IObservable<bool> IEnumValueProvider.IsEnumLoaded() => _canRun;

    /// <summary>
    /// The result always holds Triangular and Rectangular in that order, and adds LowPass and
    /// QPoints only when the current value is Advanced or Expert. First throws
    /// InvalidOperationException if the description list lacks one of these values.
    /// </summary>
    Task<IEnumerable<EnumValueDescription<PointGridKind>>> IEnumValueProvider.LoadEnumValues()
    {
        var allPointGenerationTypes =
            EnumL10NDescriptionFacade.GetAllValuesAndL10NDescriptions<PointGridKind>()
                .ToList();
        var options = new List<EnumValueDescription<PointGridKind>>();

        options.Add(allPointGenerationTypes.First(a => a.Value == PointGridKind.Triangular));
        options.Add(allPointGenerationTypes.First(a => a.Value == PointGridKind.Rectangular));

        if (_currentValueSource.GetCurrent() == LogCategory2.Advanced ||
            _currentValueSource.GetCurrent() == LogCategory2.Expert)
        {
            options.Add(allPointGenerationTypes.First(a => a.Value == PointGridKind.LowPass));
            options.Add(allPointGenerationTypes.First(a => a.Value == PointGridKind.QPoints));
        }

        // The list is already built synchronously, so Task.FromResult wraps it without any
        // asynchronous work.
        return Task.FromResult((IEnumerable<EnumValueDescription<PointGridKind>>) options);
    }

    async Task IEnumValueProvider.SetEnumBounds(
        PointGridKind gridKind,
        double horizontalInterval,
        double verticalInterval,
        double lowPassInterval,
        double qPointInterval)
    {
        ResourceLoader.CreateReader().tye(
            ResourceLoader.GetResourceStream(),
            ",9e;s-RONo",
            new object[] { LogCategory2.General, LogCategory2.Advanced, LogCategory2.Expert, StringResolver.ResolveString(-1973154761) });
        // If the guard refuses the default mode, the method returns with no message and no dialog.
        if (!await _inputModeGuard.CanEnterMode(InputMode.Default))
        {
            return;
        }

        // The horizontal, low-pass and Q-point intervals go through LengthToCore before use, while
        // verticalInterval is handed to the grid generators as received.
        var horizontalIntervalMeters = _unitSettings.LengthToCore(horizontalInterval);
        var lowPassIntervalMeters = _unitSettings.LengthToCore(lowPassInterval);
        var qPointIntervalMeters = _unitSettings.LengthToCore(qPointInterval);

        // The list is materialized once, so the Count used for progress shares matches the
        // boundaries that are looped over; an empty list ends the run with a failure toast before
        // any progress dialog opens.
        var boundaries = _dataProvider.GetPoints2().ToList();
        if (!boundaries.Any())
        {
            var message =
                string.Format(
                    ProjectTreeResources.NoBoundarySelectedMessage,
                    Environment.NewLine,
                    PointGridResources.PointGridCreationOperationDescription);
            await _toastPresenter.ShowToastAsync(
                ToastNotificationType.Failure,
                message);
            return;
        }

        // Takes the boundary, a progress reporter, an add callback and a remove callback; of the
        // four kinds, only LowPass passes the remove callback on.
        Func<IStrokeStyleProvider, Func<double, Task>, Func<IEnumerable<Vector32>, Task>, Func<IEnumerable<Vector32>, Task>, Task> createSetOfPoints;
        string progressCaption;
        string cancelCaption;
        string pointDescriptor;
        switch (gridKind)
        {
            case PointGridKind.QPoints:
                createSetOfPoints = (boundary, reportProgress, newPoints, deletedPoints) => CreateQPointsAsync(boundary, qPointIntervalMeters, reportProgress, newPoints);
                progressCaption = PointGridResources.QPointGridProgressViewCaption;
                cancelCaption = PointGridResources.PointGridProgressViewCancelCaption;
                pointDescriptor = StringResources.QPoints;
                break;
            case PointGridKind.LowPass:
                createSetOfPoints = (boundary, reportProgress, newPoints, deletedPoints) => CreateLowPassPointsAsync(boundary, lowPassIntervalMeters, reportProgress, newPoints, deletedPoints);
                progressCaption = PointGridResources.LowPassGridProgressViewCaption;
                cancelCaption = PointGridResources.PointGridProgressViewCancelCaption;
                pointDescriptor = PointGridResources.LowPassDescriptor;
                break;
            case PointGridKind.Rectangular:
                createSetOfPoints = (boundary, reportProgress, newPoints, deletedPoints) => CreateRegularPointsAsync(boundary, horizontalIntervalMeters, verticalInterval, reportProgress, newPoints);
                progressCaption = PointGridResources.RegularPointGridProgressViewCaption;
                cancelCaption = PointGridResources.PointGridProgressViewCancelCaption;
                pointDescriptor = StringResources.GridPoints;
                break;
            // Triangular routes to CreateRandomPointsAsync and reuses the rectangular progress
            // caption and point descriptor.
            case PointGridKind.Triangular:
                createSetOfPoints = (boundary, reportProgress, newPoints, deletedPoints) => CreateRandomPointsAsync(boundary, horizontalIntervalMeters, verticalInterval, reportProgress, newPoints);
                progressCaption = PointGridResources.RegularPointGridProgressViewCaption;
                cancelCaption = PointGridResources.PointGridProgressViewCancelCaption;
                pointDescriptor = StringResources.GridPoints;
                break;

            default:
                // Any value outside the four handled kinds throws here, before a progress dialog
                // is opened.
                throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973154342), gridKind, null);
        }

        // The dialog is opened only after validation and kind selection succeed, and the using
        // block below disposes it when the loop finishes or throws.
        var progress =
            await _progressDialogService.LoadAdditionalContent(
                progressCaption,
                cancelCaption);

        try
        {
            using (progress)
            {
                // Each boundary gets an equal share of the bar, and reports inside a boundary are
                // scaled into that share. With 4 boundaries the share is 0.25; after two are done
                // completedShare is 0.5, so a report of 0.4 shows 0.25 * 0.4 + 0.5 = 0.6.
                var completedShare = 0d;
                var boundaryShare = 1d / boundaries.Count;
                Func<double, Task> displayProgress = value => progress.OnStartAsync().Invoke(boundaryShare * value + completedShare);
                // Changes stay deferred across the whole loop, and the inner block defers them
                // again for each boundary.
                using (_observableList.DeferChanges())
                {
                    foreach (var eachBoundary in boundaries)
                    {
                        // The type order, symbol and selected count are taken fresh for each
                        // boundary, so each boundary gets its own symbol.
                        int? typeOrder = _projectItemNamer.GetTypeOrder(ProjectItemType.Multipoint);
                        IPointSymbol symbol = null;
                        var selectedCount = _listSelection.GetSelectedCount();

                        // The points are copied with ToList before scheduling because callers
                        // clear their collection right after the returned task completes. On the
                        // scheduler, the first call creates the collection symbol, and later calls
                        // pass their batch to SetPolylinePoints on that symbol.
                        Func<IEnumerable<Vector32>, Task> addPoints = points =>
                        {
                            var pointList = points.ToList();
                            return SchedulerBridge.ScheduleAsync(() =>
                            {
                                if (symbol == null)
                                {
                                    symbol = _entityFactory.CreateCollection(pointList, pointDescriptor, typeOrder, selectedCount);
                                    return;
                                }
                                _styleWriter.SetPolylinePoints(symbol, pointList);
                            });
                        };

                        // The result keeps only the features whose geometry is not in the given set,
                        // and it replaces the symbol's features with those. If no symbol exists
                        // yet, the call does nothing.
                        Func<IEnumerable<Vector32>, Task> removePoints = points =>
                        {
                            // The set is built before scheduling, for the same reason the add
                            // callback copies, and it gives fast membership tests while filtering
                            // features.
                            var pointSet = points.ToHashSet();
                            return SchedulerBridge.ScheduleAsync(() =>
                            {
                                if (symbol != null)
                                {
                                    var remainingFeatures = symbol.GetFeatures()
                                        .Where(feature => !pointSet.Contains(feature.GetGeometry()))
                                        .ToList();
                                    _styleWriter.SetPolylineSegments(symbol, remainingFeatures);
                                }
                            });
                        };

                        using (_observableList.DeferChanges())
                        {
                            await createSetOfPoints(
                                eachBoundary,
                                displayProgress,
                                addPoints,
                                removePoints);
                        }

                        // The offset advances only after the boundary has finished, so progress
                        // for the next boundary starts where this one ended.
                        completedShare += boundaryShare;
                    }
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Builds a shape from the boundary's stroke style; a null shape shows a warning through the
    /// file dialog service and produces no points. Otherwise the movement runner reports each point
    /// through AddPointAsync, which batches them, and a final call passes on the rest.
    /// </summary>
    private async Task CreateQPointsAsync(IStrokeStyleProvider boundary, double distanceMetersBetweenPoints, Func<double, Task> displayProgress, Func<IEnumerable<Vector32>, Task> setNewPoints)
    {
        ResourceLoader.CreateReader().tye(
            ResourceLoader.GetResourceStream(),
            ",9e:Z-RQAN",
            new object[] { LogCategory2.Advanced, LogCategory2.Expert, StringResolver.ResolveString(-1973154740) });
        var surface = ContourBuilder.BuildShape(boundary.GetStrokeStyle());
        if (surface == null)
        {
            await _fileDialogService.RenameAsync(
                MessageResources.QPointsFailed_WarningMessage,
                MessageResources.QPointsFailed_WarningCaption);
            return;
        }

        var affectedPoints = new List<Vector32>();
        await Task.Run(() =>
        {
            OperationTracker.RunOnCurrentThread(async () =>
            {
                // Restarting here means the first batch goes out about one second after work
                // starts; with the initial completed task, the very first point would be flushed
                // on its own.
                RestartBatchTimer();
                await _movementRunner.RunMovementAsync(
                    surface,
                    distanceMetersBetweenPoints,
                    point => AddPointAsync(point, affectedPoints, setNewPoints),
                    displayProgress);
                await setNewPoints(affectedPoints);
            });
        });
        // The list is emptied after the run; the callbacks have already copied what they needed.
        affectedPoints.Clear();
    }

    /// <summary>
    /// The generator yields tuples where Item1 is the point, Item2 says whether it is added or
    /// removed, and Item3 is the progress value. valueCounter holds the net count, so 5 additions
    /// and 2 removals give 3.
    /// </summary>
    private async Task CreateLowPassPointsAsync(IStrokeStyleProvider boundary, double distanceMetersBetweenPoints, Func<double, Task> displayProgress, Func<IEnumerable<Vector32>, Task> setNewPoints, Func<IEnumerable<Vector32>, Task> setDeletedPoints)
    {
        ResourceLoader.CreateReader().tye(
            ResourceLoader.GetResourceStream(),
            ",9e:Z-RQAN",
            new object[] { LogCategory2.Advanced, LogCategory2.Expert, StringResolver.ResolveString(-1973155050) });
        var startTime = DateTime.UtcNow;
        var valueCounter = 0;
        var squareMeterBoundary = GeometryExtensions5.ToPolygon(boundary.GetStrokeStyle());
        var boundaryItems = _pointGenerator.GeneratePoints(squareMeterBoundary, distanceMetersBetweenPoints);
        var selectedItems = new List<Vector32>();
        var pendingItems = new List<Vector32>();

        using (ILogger3.Start(StringResolver.ResolveString(-1973155020)).WithTag(StringResolver.ResolveString(-1973154613)))
        {
            await Task.Run(() =>
            {
                OperationTracker.RunOnCurrentThread(async () =>
                {
                    RestartBatchTimer();
                    foreach (var eachItem in boundaryItems)
                    {
                        // Additions and removals are collected in separate lists and flushed
                        // together when the batch timer has run out.
                        await ApplyItemAsync(eachItem.Item2, eachItem.Item1, selectedItems, pendingItems, setNewPoints, setDeletedPoints);
                        await displayProgress(eachItem.Item3);
                        if (eachItem.Item2)
                        {
                            valueCounter++;
                        }
                        else
                        {
                            valueCounter--;
                        }
                    }
                    // Passes on the additions and removals still held since the last timed flush.
                    await setNewPoints(selectedItems);
                    await setDeletedPoints(pendingItems);
                });
            });
        }

        // Metrics are gathered after generation. Area is computed on the polygon and converted
        // using the unit set's area unit, spacing using its length unit, and duration is the
        // elapsed milliseconds since startTime.
        var unitSet = _unitSettings.GetUnitSetOrDefault();
        var area = MeasurementSystemHelper.ConvertTo(unitSet.AreaUnit, AreaUnit.SquareMeter, GeometryExtensions5.ComputeArea(squareMeterBoundary));
        unitSet = _unitSettings.GetUnitSetOrDefault();
        var spacing = MeasurementSystemHelper.ConvertTo(unitSet.LengthUnit, LengthUnit.Meter, distanceMetersBetweenPoints);
        var elapsedMilliseconds = (DateTime.UtcNow - startTime).TotalMilliseconds;

        var metrics = new List<IReportEntry>();
        var spacingMetric = new MetricEntry<double> { Name = StringResolver.ResolveString(-1973154585) };
        spacingMetric.SetValue(spacing);
        metrics.Add(spacingMetric);
        var counterMetric = new MetricEntry<int> { Name = StringResolver.ResolveString(-1973154575) };
        counterMetric.SetValue(valueCounter);
        metrics.Add(counterMetric);
        var areaMetric = new MetricEntry<double> { Name = StringResolver.ResolveString(-1973154669) };
        areaMetric.SetValue(area);
        metrics.Add(areaMetric);
        var durationMetric = new MetricEntry<double> { Name = StringResolver.ResolveString(-1973042945) };
        durationMetric.SetValue(elapsedMilliseconds);
        metrics.Add(durationMetric);

        // Hands the four metrics and the start time to the host session together with the
        // application info.
        HostBridge.BeginSession(StringResolver.ResolveString(-1973154645), string.Empty, ApplicationInfo.Application, startTime, metrics, false);
    }

    /// <summary>
    /// Uses CalculateRegularPoints, which asks the grid calculator for GetRotatedPath.
    /// </summary>
    private async Task CreateRegularPointsAsync(IStrokeStyleProvider boundary, double horizontalDistanceMetersBetweenPoints, double verticalInterval, Func<double, Task> displayProgress, Func<IEnumerable<Vector32>, Task> setNewPoints)
    {
        ResourceLoader.CreateReader().tye(
            ResourceLoader.GetResourceStream(),
            ",9e;s-RONo",
            new object[] { LogCategory2.General, LogCategory2.Advanced, LogCategory2.Expert, StringResolver.ResolveString(-1973154806) });
        await GenerateAndRunGridAsync(boundary, horizontalDistanceMetersBetweenPoints, verticalInterval, CalculateRegularPoints, displayProgress, setNewPoints);
    }

    /// <summary>
    /// Uses CalculateRandomPoints, which asks the grid calculator for GetOffsetPath.
    /// </summary>
    private async Task CreateRandomPointsAsync(IStrokeStyleProvider boundary, double horizontalDistanceMetersBetweenPoints, double verticalInterval, Func<double, Task> displayProgress, Func<IEnumerable<Vector32>, Task> setNewPoints)
    {
        ResourceLoader.CreateReader().tye(
            ResourceLoader.GetResourceStream(),
            ",9e;s-RONo",
            new object[] { LogCategory2.General, LogCategory2.Advanced, LogCategory2.Expert, StringResolver.ResolveString(-1973154720) });
        await GenerateAndRunGridAsync(boundary, horizontalDistanceMetersBetweenPoints, verticalInterval, CalculateRandomPoints, displayProgress, setNewPoints);
    }

    /// <summary>
    /// Computes all 2D grid points first, so the total is known for the progress fraction. It then
    /// turns each point into a Vector32 with a measurement source and streams them through the
    /// batching path.
    /// </summary>
    private async Task GenerateAndRunGridAsync(
        IStrokeStyleProvider boundary,
        double horizontalInterval,
        double verticalInterval,
        Func<ReadOnlyPointList, double, double, IEnumerable<Point2D>> calculateGridPoints,
        Func<double, Task> displayProgress,
        Func<IEnumerable<Vector32>, Task> setNewPoints)
    {
        var squareMeterBoundary = GeometryExtensions5.ToPolygon(boundary.GetStrokeStyle());
        IReadOnlyCollection<Point2D> gridPoints = calculateGridPoints(squareMeterBoundary, horizontalInterval, verticalInterval).ToList();
        // When the grid is empty the loop never runs, so this total is never used as a divisor.
        var totalRenderedPoints = gridPoints.Count;
        var affectedPoints = new List<Vector32>();

        async Task AddGridPointsAsync(IEnumerable<Point2D> points, ICollection<Vector32> pendingPoints)
        {
            var processedPoints = 0;
            // The source created here converts X and Y into a coordinate with a value, and it is
            // disposed once all points are processed.
            using (var measurementSource = _pagedSource.GetItemAt(null, 100))
            {
                foreach (var eachPoint in points)
                {
                    var point = measurementSource.GetCoordinateWithValue(eachPoint.X, eachPoint.Y);
                    await AddPointAsync(point, pendingPoints, setNewPoints);
                    processedPoints++;
                    // The fraction is relative to this boundary, so 50 of 200 points reports 0.25,
                    // which SetEnumBounds then scales into the boundary's share.
                    await displayProgress((double)processedPoints / totalRenderedPoints);
                }
            }
        }

        await Task.Run(() =>
        {
            OperationTracker.RunOnCurrentThread(async () =>
            {
                RestartBatchTimer();
                await AddGridPointsAsync(gridPoints, affectedPoints);
                await setNewPoints(affectedPoints);
            });
        });
    }

    /// <summary>
    /// Uses the add path with a throwaway removal list and a removal callback that does nothing.
    /// </summary>
    private Task AddPointAsync(Vector32 point, ICollection<Vector32> affectedPoints, Func<IEnumerable<Vector32>, Task> setNewPoints)
    {
        return ApplyItemAsync(true, point, affectedPoints, new List<Vector32>(), setNewPoints, points => Task.CompletedTask);
    }

    /// <summary>
    /// Appends the point to the list that matches isAdded. Once the timer has run out, it awaits
    /// both callbacks, clears both lists and restarts the timer. Clearing happens after the awaits,
    /// which is why the callbacks copy their input first.
    /// </summary>
    private async Task ApplyItemAsync(
        bool isAdded,
        Vector32 point,
        ICollection<Vector32> addedPoints,
        ICollection<Vector32> removedPoints,
        Func<IEnumerable<Vector32>, Task> setNewPoints,
        Func<IEnumerable<Vector32>, Task> setDeletedPoints)
    {
        if (isAdded)
        {
            addedPoints.Add(point);
        }
        else
        {
            removedPoints.Add(point);
        }

        if (IsBatchTimerElapsed())
        {
            await setNewPoints(addedPoints);
            await setDeletedPoints(removedPoints);
            addedPoints.Clear();
            removedPoints.Clear();
            RestartBatchTimer();
        }
    }

    private void RestartBatchTimer()
    {
        // Batches go out at most about once per second, and points keep being collected in
        // between.
        _batchTimerTask = Task.Delay(1000);
    }

    private bool IsBatchTimerElapsed()
    {
        // Checks the delay without waiting, so the generators never block on the timer.
        return _batchTimerTask.IsCompleted;
    }

    /// <summary>
    /// Passes the intervals through to the grid calculator unchanged.
    /// </summary>
    private IEnumerable<Point2D> CalculateRegularPoints(ReadOnlyPointList boundary, double horizontalInterval, double verticalInterval)
    {
        return _gridCalculator.GetRotatedPath(boundary, horizontalInterval, verticalInterval);
    }

    /// <summary>
    /// Passes the intervals through to the grid calculator unchanged, like CalculateRegularPoints
    /// but with the offset path.
    /// </summary>
    private IEnumerable<Point2D> CalculateRandomPoints(ReadOnlyPointList boundary, double horizontalInterval, double verticalInterval)
    {
        return _gridCalculator.GetOffsetPath(boundary, horizontalInterval, verticalInterval);
    }
}
