using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

internal sealed class IntersectionViewModel : IProgressReporter2 {
    readonly IUnitSettings2 unitSettings;
    readonly IConverterFactory converterFactory;
    readonly IInputModeGuard inputModeGuard;
    readonly IListSelection listSelection;
    readonly IProjectItemNamer projectItemNamer;
    readonly IAsyncNameChecker asyncNameChecker;
    readonly IObservableList observableList;
    readonly IProgressDialogService progressDialogService;
    readonly IItemFactory itemFactory;
    readonly IStyleWriter styleWriter;
    readonly IItemCollection3 itemCollection;
    readonly IDataProvider dataProvider;
    readonly IPagedSource pagedSource;
    readonly IDocumentModel documentModel;
    readonly IEventStreamProvider eventStreamProvider;
    readonly ISubject<double> progressSubject = new Subject<double>();

    public IntersectionViewModel(IUnitSettings2 unitSettings, IConverterFactory converterFactory, IInputModeGuard inputModeGuard, IListSelection listSelection, IProjectItemNamer projectItemNamer, IAsyncNameChecker asyncNameChecker, IObservableList observableList, IProgressDialogService progressDialogService, IItemFactory itemFactory, IStyleWriter styleWriter, IItemCollection3 itemCollection, IDataProvider dataProvider, IPagedSource pagedSource, IDocumentModel documentModel, IEventStreamProvider eventStreamProvider) {
        this.unitSettings = unitSettings;
        this.converterFactory = converterFactory;
        this.inputModeGuard = inputModeGuard;
        this.listSelection = listSelection;
        this.projectItemNamer = projectItemNamer;
        this.asyncNameChecker = asyncNameChecker;
        this.observableList = observableList;
        this.progressDialogService = progressDialogService;
        this.itemFactory = itemFactory;
        this.styleWriter = styleWriter;
        this.itemCollection = itemCollection;
        this.dataProvider = dataProvider;
        this.pagedSource = pagedSource;
        this.documentModel = documentModel;
        this.eventStreamProvider = eventStreamProvider;
        // Whenever the items change, the first selected AreaResult's height is published in
        // millimetres; changes without such a selection publish nothing.
        itemCollection.GetItemChanges().Subscribe(nodes => {
            var selectedItem = nodes.Select(node => node.SelectedItem).OfType<AreaResult>().FirstOrDefault();
            if (selectedItem != null) {
                var distance = this.unitSettings.LengthToDisplay(selectedItem.GetWaterLevel());
                progressSubject.OnNext(distance);
            }
        });
    }

    IObservable<double> IProgressReporter2.ObserveProgress() {
        // Repeated equal values are suppressed, so listeners see only actual changes of the
        // offset.
        return progressSubject.DistinctUntilChanged();
    }

    async Task IProgressReporter2.Begin() {
        await GenerateIntersections();
    }

    async Task IProgressReporter2.SetProgress(double a) {
        await ApplyDistance(a);
    }

    async Task IProgressReporter2.Complete() {
        await CalculateIntersections();
    }

    async Task IProgressReporter2.Cancel() {
        await ApplyAnchor();
    }

    /// <summary>
    /// Creates one water-level area per drawn boundary, with its height taken from the highest Z
    /// among the boundary's points.
    /// </summary>
    async Task GenerateIntersections() {
        if (!await inputModeGuard.CanEnterMode(InputMode.Default))
            return;

        IList<IStrokeStyleProvider> boundaries = dataProvider.GetPoints().ToList();
        // With no boundaries, the user is told the prerequisite is missing and nothing is created.
        if (!boundaries.Any()) {
            await asyncNameChecker.CreateAsync(TriangulationResources.TriangulationWithinBoundaryOperationDescription);
            return;
        }

        var createdItems = new List<IPropertyProvider>();
        using (observableList.DeferChanges()) {
            foreach (var boundary in boundaries) {
                var outline = GeometryExtensions5.ToPolygon(boundary.GetStrokeStyle());
                var maxZ = boundary.GetStrokeStyle().Max(a => a.Z);
                var name = projectItemNamer.GetTypeName(ProjectItemType.Water);
                var order = projectItemNamer.GetTypeOrder(ProjectItemType.Water);
                var selectedCount = listSelection.GetSelectedCount();
                var index = eventStreamProvider.GetIndex();
                var area = itemFactory.CreateDistanceLabel(name, order, selectedCount, index, true, maxZ, outline);
                createdItems.Add(area);
            }
            // All new areas are added in a single call inside the batch, so observers see one
            // update.
            itemCollection.AddRange(createdItems);
        }
    }

    Task ApplyDistance(double distance) {
        var triangles = dataProvider.GetAreas().ToList();
        if (!triangles.Any())
            return Task.CompletedTask;

        // The incoming value is converted to metres before it is written to every area result;
        // when there are none, nothing happens.
        var rl = unitSettings.LengthToCore(distance);
        using (observableList.DeferChanges()) {
            foreach (var tri in triangles) {
                styleWriter.SetDimensionOffset(tri, rl);
            }
        }
        return Task.CompletedTask;
    }

    async Task CalculateIntersections() {
        if (!await inputModeGuard.CanEnterMode(InputMode.Default))
            return;

        var triangles = dataProvider.GetAreas().ToList();
        if (!triangles.Any())
            return;

        using (observableList.DeferChanges()) {
            try {
                using (var rc = await progressDialogService.LoadAdditionalContent(StringResources.CalculatingIntersectionDots, StringResources.CancelingDots)) {
                    // Each area gets an equal share of the progress range. With 4 areas the share
                    // is 0.25, so area 2 reports from 0.5 to 0.75.
                    var seedOffset = 1d / triangles.Count;
                    using (var source = pagedSource.GetItemAt(null, 100)) {
                        for (var ti = 0; ti < triangles.Count; ti++) {
                            var stopwatch = DateTime.UtcNow;
                            var triangle = triangles[ti];
                            // Spacing is 0.75 for either imperial system and 0.25 otherwise, also
                            // when no unit set is returned.
                            var resultSpacing = unitSettings.GetUnitSet2()?.MeasurementSystem == MeasurementSystem.ImperialIntl || unitSettings.GetUnitSet2()?.MeasurementSystem == MeasurementSystem.ImperialUS ? 0.75 : 0.25;
                            var highResScaleFactor = documentModel.ToleranceMeters();
                            // When the document tolerance exceeds the spacing, the spacing becomes
                            // the largest whole multiple of itself not above the tolerance.
                            // Example: spacing 0.25, tolerance 0.6 gives ds 2 and spacing 0.5;
                            // tolerance 0.2 leaves 0.25.
                            if (resultSpacing < highResScaleFactor) {
                                var ds = (int)(highResScaleFactor / resultSpacing);
                                resultSpacing = ds * resultSpacing;
                            }
                            var seedOffset2 = ti * seedOffset;
                            // Maps the builder's own 0..1 progress into this area's slice, so the
                            // overall value rises steadily across all areas.
                            Task ProgressAdapter(double rlp) {
                                return rc.OnStartAsync()(seedOffset2 + rlp * seedOffset);
                            }
                            var (hex, msg) = await ContourBuilder2.LoadTilesAsync((float)triangle.GetWaterLevel(), resultSpacing, triangle.GetClipPolygon(), source, ProgressAdapter);
                            // The offset passed to both delayed operations is 70 percent of the
                            // final spacing, for example 0.35 when the spacing is 0.5.
                            var resultOffset = resultSpacing * 0.7;
                            foreach (var contour in hex) {
                                var kvp = DelayedOperations.RunWithDelay(contour, resultOffset, null);
                                // Every point is given the area's height, so each generated ring
                                // lies flat at that level.
                                var hf = GeometryExtensions5.BuildRing(kvp.Select(a => new Vector32(a.X, a.Y, triangle.GetWaterLevel())));
                                converterFactory.CreateFromMde(hf);
                            }
                            foreach (var line in msg) {
                                var kp = DelayedOperations.ExecuteWithDelay(line, resultOffset, null);
                                var ag = GeometryExtensions4.MakeValidRing(kp.Select(a => new Vector32(a.X, a.Y, triangle.GetWaterLevel())));
                                converterFactory.CreateFromHpu(ag);
                            }
                            var elapsedTs = DateTime.UtcNow - stopwatch;
                            var delta = elapsedTs.TotalMilliseconds;
                            var elapsedMetric = new MetricEntry<double>();
                            elapsedMetric.Name = "Elapsed Time";
                            elapsedMetric.SetValue(delta);
                            var metrics = new List<IReportEntry> { elapsedMetric };
                            // One session entry is sent per area, carrying that area's elapsed
                            // milliseconds.
                            HostBridge.BeginSession("Calculate Intersection", string.Empty, ApplicationInfo.Application, stopwatch, metrics, false);
                        }
                    }
                }
            }
            catch (OperationCanceledException) { }
        }
    }

    Task ApplyAnchor() {
        var baseItems = itemCollection.GetBaseItems();
        var outMangers = baseItems.OfType<IStrokeStyleProvider>().ToList();
        var triangles = baseItems.OfType<AreaResult>().ToList();
        // A boundary is applied only when exactly one stroke-style item exists; with none or
        // several, and when there are no areas, nothing changes.
        if (outMangers.Count != 1 || !triangles.Any())
            return Task.CompletedTask;

        var ocs = GeometryExtensions5.ToPolygon(outMangers[0].GetStrokeStyle());

        using (observableList.DeferChanges()) {
            foreach (var triangle in triangles) {
                styleWriter.SetAnchorPoint(triangle, ocs);
            }
        }
        return Task.CompletedTask;
    }
}
