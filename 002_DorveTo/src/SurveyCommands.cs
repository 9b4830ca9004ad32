/*
 * Provides the surface commands: building a surface from the solver's primary result, building one
 * surface per boundary, clipping the single surface by boundaries in two ways, and re-optimizing
 * every surface's TIN. Each command first asks the input-mode guard whether default mode can be
 * entered, and does nothing if it cannot. The clip commands build replacement surfaces that copy
 * the original's display properties, remove the original inside a deferred-change scope, and then
 * add the pieces to the item collection. Separately, list-change notifications trigger a fresh
 * query of the data provider, whose entity and group presence is published through two boolean
 * streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

internal sealed class SurveyCommands : SurfaceFeatureService
{
    private readonly IDataProvider dataProvider;
    private readonly DefaultStyles defaultStyles;
    private readonly IEventStreamProvider eventStreamProvider;
    private readonly IItemCollection3 itemCollection;
    private readonly IToastPresenter toastPresenter;
    private readonly IFileDialogService fileDialogService;
    private readonly IAsyncNameChecker nameChecker;
    private readonly IRendererFactory rendererFactory;
    private readonly IConverterFactory converterFactory;
    private readonly IInputModeGuard inputModeGuard;
    private readonly IAsyncSolver solver;
    private readonly IListSelection listSelection;
    private readonly IObservableList observableList;
    private readonly IItemFactory itemFactory;
    private readonly IEntityVisitor entityVisitor;
    private readonly IStyleWriter styleWriter;
    private readonly IPagedSource pagedSource;
    private readonly IProgressDialogService progressDialogService;
    /// <summary>
    /// Handed out by ObserveTileStatus; the constructor shapes it from hasEntitiesSubject.
    /// </summary>
    private readonly IObservable<bool> hasEntitiesObservable;
    private readonly IObservable<bool> hasGroupsObservable;
    /// <summary>
    /// Receives every raw value pushed by OnItemsChanged, repeats included; subscribers only see it
    /// through the filtered observables built in the constructor.
    /// </summary>
    private readonly ISubject<bool> hasEntitiesSubject = new Subject<bool>();
    private readonly ISubject<bool> hasGroupsSubject = new Subject<bool>();

    /// <summary>
    /// Stores the injected services and wires list-change notifications into the two status
    /// streams.
    /// </summary>
    public SurveyCommands(
        IConverterFactory converterFactory,
        IInputModeGuard inputModeGuard,
        IAsyncSolver solver,
        IListSelection listSelection,
        IObservableList observableList,
        IItemFactory itemFactory,
        IEntityVisitor entityVisitor,
        IStyleWriter styleWriter,
        IDataProvider dataProvider,
        DefaultStyles defaultStyles,
        IEventStreamProvider eventStreamProvider,
        IFileDialogService fileDialogService,
        IAsyncNameChecker nameChecker,
        IItemCollection3 itemCollection,
        IToastPresenter toastPresenter,
        IRendererFactory rendererFactory,
        IPagedSource pagedSource,
        IProgressDialogService progressDialogService,
        ICurrentValueSource currentValueSource)
    {
        this.dataProvider = dataProvider;
        this.defaultStyles = defaultStyles;
        this.eventStreamProvider = eventStreamProvider;
        this.itemCollection = itemCollection;
        this.toastPresenter = toastPresenter;
        this.fileDialogService = fileDialogService;
        this.nameChecker = nameChecker;
        this.rendererFactory = rendererFactory;
        this.converterFactory = converterFactory;
        this.inputModeGuard = inputModeGuard;
        this.solver = solver;
        this.listSelection = listSelection;
        this.observableList = observableList;
        this.itemFactory = itemFactory;
        this.entityVisitor = entityVisitor;
        this.styleWriter = styleWriter;
        this.pagedSource = pagedSource;
        this.progressDialogService = progressDialogService;

        // Only change batches holding at least one group, item-handle or property-descriptor item
        // reach OnItemsChanged; all other batches are dropped by the filter.
        observableList.ObserveChanges()
            .Where(items => items.Any(item => item is IGroupItem || item is IItemHandle || item is IPropertyDescriptor))
            .Subscribe(this.OnItemsChanged);
        // DistinctUntilChanged sits before StartWith, so the subject values true, true, false
        // reach a subscriber as false (the seed), true, false; if the first pushed value is false,
        // a subscriber sees false twice.
        this.hasEntitiesObservable = this.hasEntitiesSubject
            .DistinctUntilChanged()
            .StartWith(false);
        this.hasGroupsObservable = this.hasGroupsSubject
            .DistinctUntilChanged()
            .StartWith(false);
    }

    IObservable<bool> SurfaceFeatureService.ObserveTileStatus()
    {
        return this.hasEntitiesObservable;
    }

    IObservable<bool> SurfaceFeatureService.ObserveGroupStatus()
    {
        return this.hasGroupsObservable;
    }

    /// <summary>
    /// Builds a surface from the solver's primary result, unless the guard refuses default mode.
    /// </summary>
    async Task SurfaceFeatureService.StartLoadAsync()
    {
        if (await this.inputModeGuard.CanEnterMode(InputMode.Default))
        {
            await this.TriangulateAsync();
        }
    }

    /// <summary>
    /// Builds one surface per boundary, unless the guard refuses default mode.
    /// </summary>
    async Task SurfaceFeatureService.TriangulateWithinBoundaryAsync()
    {
        if (await this.inputModeGuard.CanEnterMode(InputMode.Default))
        {
            await this.TriangulateWithinBoundaryCoreAsync();
        }
    }

    /// <summary>
    /// Clips the single surface by all boundaries in one split call and replaces it with the
    /// resulting pieces.
    /// </summary>
    async Task SurfaceFeatureService.RefreshAsync()
    {
        var logArguments = new object[]
        {
            LogCategory2.Editing,
            LogCategory2.Surface,
            LogCategory2.Command,
            StringResolver.ResolveString(-1973157110),
        };
        // Writes a log entry with the categories and resolved text above; ClearAsync uses the same
        // format key.
        ResourceLoader.CreateReader().Write(ResourceLoader.GetResourceStream(), ",9e;s-RONo", logArguments);

        if (!await this.inputModeGuard.CanEnterMode(InputMode.Default))
        {
            return;
        }

        var surfaces = this.itemCollection.GetBaseItems().OfType<IMarkerStyle>().ToList();
        var boundaries = this.itemCollection.GetBaseItems().OfType<IStrokeStyleProvider>().ToList();
        // Clipping needs exactly one surface and at least one boundary; two surfaces, or one
        // surface with no boundaries, ends with a failure toast and no change.
        if (surfaces.Count != 1 || boundaries.Count == 0)
        {
            var message = string.Format(MessageResources.ClipSurface_FailToast, StringResolver.ResolveString(-1973090293));
            await this.toastPresenter.ShowToastAsync(ToastNotificationType.Failure, message);
            return;
        }

        var surface = surfaces[0];
        // Each boundary's stroke geometry becomes one polygon, and all polygons go to the splitter
        // together.
        var polygons = boundaries.Select(boundary => GeometryExtensions5.ToPolygon(boundary.GetStrokeStyle())).ToList();
        List<Surface2> clippedSurfaces = MeshExtensions.SplitByPlanesAlternate(surface.Tin, polygons);
        // No pieces means no overlap; a single piece whose 3D area exactly equals the original's
        // also counts as no overlap, since the boundaries did not cut anything away.
        var hasOverlap = true;
        if (clippedSurfaces == null || clippedSurfaces.Count == 0)
        {
            hasOverlap = false;
        }
        else if (clippedSurfaces.Count == 1)
        {
            var clippedVolume = MeshExtensions.ComputeArea3D(clippedSurfaces.First());
            var originalVolume = MeshExtensions.ComputeArea3D(surface.Tin);
            if (clippedVolume == originalVolume)
            {
                hasOverlap = false;
            }
        }

        // Without an overlap, the warning message and caption go to the dialog service and the
        // original surface stays untouched.
        if (!hasOverlap)
        {
            await this.fileDialogService.CopyFileAsync(
                MessageResources.ClipSurfaceNoOverlap_WarningMessage,
                MessageResources.ClipSurfaceInside_WarningCaption);
            return;
        }

        var newSurfaces = new List<IMarkerStyle>();
        // Removal happens inside the deferred-change scope; the new pieces are added only after
        // the scope is disposed.
        using (this.observableList.DeferChanges())
        {
            foreach (var clippedSurface in clippedSurfaces)
            {
                // Null pieces are skipped, so fewer surfaces than pieces may be created.
                if (clippedSurface != null)
                {
                    // Each piece inherits the name, order, layer, height, visibility, TIN and
                    // contour styling, active flag, font color and annotation size of the
                    // original; only the geometry differs.
                    var newSurface = this.itemFactory.CreateTextStyle(
                        surface.GetName(),
                        surface.GetOrder(),
                        surface.GetLayerId(),
                        surface.GetHeight(),
                        surface.IsVisible,
                        clippedSurface,
                        surface.TinLineColor,
                        surface.TinLineThickness,
                        surface.ShowSurfaceTin,
                        surface.ShowSurfaceContours,
                        surface.ContourLineColor,
                        surface.ContourInterval,
                        surface.IsActive(),
                        surface.GetFontColor(),
                        surface.GetAnnotationSize());
                    newSurfaces.Add(newSurface);
                }
            }

            // The original is removed only after every replacement has been built from its
            // properties.
            this.entityVisitor.Remove(surface);
        }

        this.itemCollection.AddRange(newSurfaces);
    }

    /// <summary>
    /// Re-optimizes every surface's TIN, using heights sampled from a measurement source, then
    /// writes the results back and reports metrics.
    /// </summary>
    async Task SurfaceFeatureService.RebuildAsync()
    {
        var logArguments = new object[]
        {
            LogCategory2.Surface,
            LogCategory2.Command,
            StringResolver.ResolveString(-1973157018),
        };
        ResourceLoader.CreateReader().Write(ResourceLoader.GetResourceStream(), ",9e:Z-RQAN", logArguments);

        if (!await this.inputModeGuard.CanEnterMode(InputMode.Default))
        {
            return;
        }

        // With no surfaces, both loops are skipped, progress jumps to 1 and no metrics are sent
        // because lineCount stays 0.
        var surfaces = this.itemCollection.GetBaseItems().OfType<IMarkerStyle>().ToList();
        try
        {
            // The three scopes are disposed in reverse order: first the deferred-change scope,
            // then the progress dialog, then the measurement source.
            using (var measurementSource = this.pagedSource.GetItemAt(null, 100))
            using (var progress = await this.progressDialogService.LoadAdditionalContent(StringResources.CalculatingDots, StringResources.CancelingDots))
            using (this.observableList.DeferChanges())
            {
                var start = DateTime.UtcNow;
                var results = new List<Tuple<IMarkerStyle, Surface2>>();
                var lineCount = 0;
                foreach (var surface in surfaces)
                {
                    // The surface's position in the list fixes its share of the overall progress
                    // bar.
                    var index = surfaces.IndexOf(surface);
                    var optimizedSurface = await TopologyOptimizer.OptimizeAsync(
                        surface.Tin,
                        point => measurementSource.GetCoordinateWithValue(point),
                        async fraction => await progress.OnStartAsync()(fraction * (1d / surfaces.Count) + (double)index / (double)surfaces.Count));
                    // Results are collected first and written only after every optimization
                    // finishes, so an exception in this loop means no surface gets new geometry.
                    results.Add(new Tuple<IMarkerStyle, Surface2>(surface, optimizedSurface));
                    // Lines are counted on the input TIN, before optimization.
                    lineCount += surface.Tin.GetLines().Count;
                }

                foreach (var result in results)
                {
                    this.styleWriter.SetArrowGeometry(result.Item1, result.Item2);
                }

                // Reports completion explicitly, since the last per-surface callback may stop
                // short of 1.
                await progress.OnStartAsync()(1d);

                // Metrics are reported only when at least one line was processed.
                if (lineCount > 0)
                {
                    // The elapsed time covers the optimizations and the geometry write-back,
                    // measured from the same start value passed to the session.
                    var elapsedMilliseconds = (DateTime.UtcNow - start).TotalMilliseconds;
                    var metrics = new List<IReportEntry>();
                    var lineCountEntry = new MetricEntry<int>();
                    lineCountEntry.Name = StringResolver.ResolveString(-1973157006);
                    lineCountEntry.SetValue(lineCount);
                    metrics.Add(lineCountEntry);
                    var durationEntry = new MetricEntry<double>();
                    durationEntry.Name = StringResolver.ResolveString(-1973042945);
                    durationEntry.SetValue(elapsedMilliseconds);
                    metrics.Add(durationEntry);
                    // Starts a host session with the resolved command name, the application, the
                    // start time and the two metric entries.
                    HostBridge.BeginSession(StringResolver.ResolveString(-1973157018), string.Empty, ApplicationInfo.Application, start, metrics, false);
                }
            }
        }
        catch (Exception ex) when (ex is TaskCanceledException || ex is OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Same preconditions and replacement as RefreshAsync, but each boundary splits the original
    /// surface on its own, and only boundaries that actually cut it contribute pieces.
    /// </summary>
    async Task SurfaceFeatureService.ClearAsync()
    {
        var logArguments = new object[]
        {
            LogCategory2.Editing,
            LogCategory2.Surface,
            LogCategory2.Command,
            StringResolver.ResolveString(-1973157086),
        };
        ResourceLoader.CreateReader().Write(ResourceLoader.GetResourceStream(), ",9e;s-RONo", logArguments);

        if (!await this.inputModeGuard.CanEnterMode(InputMode.Default))
        {
            return;
        }

        var surfaces = this.itemCollection.GetBaseItems().OfType<IMarkerStyle>().ToList();
        // The same rule applies: exactly one surface and at least one boundary.
        var boundaries = this.itemCollection.GetBaseItems().OfType<IStrokeStyleProvider>().ToList();
        if (surfaces.Count != 1 || boundaries.Count == 0)
        {
            var message = string.Format(MessageResources.ClipSurface_FailToast, StringResolver.ResolveString(-1973090293));
            await this.toastPresenter.ShowToastAsync(ToastNotificationType.Failure, message);
            return;
        }

        var surface = surfaces[0];
        var polygons = boundaries.Select(boundary => GeometryExtensions5.ToPolygon(boundary.GetStrokeStyle())).ToList();
        var clippedSurfaces = new List<Surface2>();
        foreach (var polygon in polygons)
        {
            // Each polygon is applied alone to the untouched original TIN, so pieces from
            // different boundaries are computed independently of each other.
            List<Surface2> parts = MeshExtensions.SplitByPlanes(surface.Tin, new List<ReadOnlyPointList> { polygon });
            // For example, with three boundaries where one lies outside the surface, that boundary
            // yields one piece of equal area and is dropped, while the pieces from the other two
            // are kept.
            var hasOverlap = true;
            if (parts == null || parts.Count == 0)
            {
                hasOverlap = false;
            }
            else if (parts.Count == 1)
            {
                var partVolume = MeshExtensions.ComputeArea3D(parts.First());
                var originalVolume = MeshExtensions.ComputeArea3D(surface.Tin);
                if (partVolume == originalVolume)
                {
                    hasOverlap = false;
                }
            }

            if (hasOverlap)
            {
                clippedSurfaces.AddRange(parts);
            }
        }

        // Empty only when no boundary cut the surface, or when every split returned null or a
        // single full-area piece.
        if (!clippedSurfaces.Any())
        {
            await this.fileDialogService.CopyFileAsync(
                MessageResources.ClipSurfaceNoOverlap_WarningMessage,
                MessageResources.ClipSurfaceInside_WarningCaption);
            return;
        }

        var newSurfaces = new List<IMarkerStyle>();
        // As in RefreshAsync, pieces copy the original's properties, the original is removed
        // inside the deferred scope, and additions follow after it.
        using (this.observableList.DeferChanges())
        {
            foreach (var clippedSurface in clippedSurfaces)
            {
                if (clippedSurface != null)
                {
                    var newSurface = this.itemFactory.CreateTextStyle(
                        surface.GetName(),
                        surface.GetOrder(),
                        surface.GetLayerId(),
                        surface.GetHeight(),
                        surface.IsVisible,
                        clippedSurface,
                        surface.TinLineColor,
                        surface.TinLineThickness,
                        surface.ShowSurfaceTin,
                        surface.ShowSurfaceContours,
                        surface.ContourLineColor,
                        surface.ContourInterval,
                        surface.IsActive(),
                        surface.GetFontColor(),
                        surface.GetAnnotationSize());
                    newSurfaces.Add(newSurface);
                }
            }

            this.entityVisitor.Remove(surface);
        }

        this.itemCollection.AddRange(newSurfaces);
    }

    /// <summary>
    /// Builds one surface from the solver's primary result and adds it as a single item.
    /// </summary>
    private async Task TriangulateAsync()
    {
        var input = this.solver.GetPrimaryResult();
        // A null primary result shows the invalid-input message before any progress dialog opens.
        if (input == null)
        {
            await this.fileDialogService.RenameAsync(
                TriangulationResources.InvalidTriangulationInputMessage20180129,
                TriangulationResources.InvalidTriangulationInputCaption);
            return;
        }

        try
        {
            // The paged-source item is held only for the scope's lifetime and is never read here.
            using (this.pagedSource.GetItemAt(null, 100))
            using (var progress = await this.progressDialogService.LoadAdditionalContent(TriangulationResources.TriangulationProgressViewCaption, StringResources.CancelingDots))
            {
                // A null renderer result means the input could not be triangulated; the message is
                // shown and nothing is added.
                var surface = this.rendererFactory.CreateRenderer(input, null);
                if (surface == null)
                {
                    await this.ShowInvalidInputAsync();
                    return;
                }

                // Progress jumps straight to 1; there is no intermediate reporting.
                await progress.OnStartAsync()(1d);
                var item = this.converterFactory.CreateFromFpv(surface);
                this.itemCollection.AddRange(new IPropertyProvider[] { item });
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Builds one surface per boundary returned by the data provider, each styled from the default
    /// styles.
    /// </summary>
    private async Task TriangulateWithinBoundaryCoreAsync()
    {
        IList<IStrokeStyleProvider> boundaries = this.dataProvider.GetPoints().ToList();
        // With no boundaries, the name checker receives the operation description and nothing else
        // happens.
        if (!boundaries.Any())
        {
            await this.nameChecker.CreateAsync(TriangulationResources.TriangulationWithinBoundaryOperationDescription);
            return;
        }

        try
        {
            var hasInvalidInput = false;
            var newItems = new List<IPropertyProvider>();
            using (this.observableList.DeferChanges())
            {
                using (var progress = await this.progressDialogService.LoadAdditionalContent(TriangulationResources.TriangulationProgressViewCaption, StringResources.CancelingDots))
                {
                    // Read once before the loop, so every new item gets the same values in the
                    // slots that the clip commands fill with layer id and height.
                    var index = this.eventStreamProvider.GetIndex();
                    var selectedCount = this.listSelection.GetSelectedCount();
                    foreach (var boundary in boundaries)
                    {
                        var sequence = boundary.GetStrokeStyle();
                        var surface = this.rendererFactory.CreateRenderer(sequence, boundary);
                        // A boundary that cannot be triangulated is skipped; the message is shown
                        // once after the loop, however many boundaries failed.
                        if (surface == null)
                        {
                            hasInvalidInput = true;
                            continue;
                        }

                        // Progress is set to 1 after each successful boundary, not in proportion
                        // to the loop.
                        await progress.OnStartAsync()(1d);
                        // New items are visible, show the TIN, hide contours, are inactive, and
                        // have no font color or annotation size.
                        var item = this.itemFactory.CreateTextStyle(
                            boundary.GetName(),
                            boundary.GetOrder(),
                            selectedCount,
                            index,
                            true,
                            surface,
                            this.defaultStyles.TinLineColor,
                            this.defaultStyles.TinLineThickness,
                            true,
                            false,
                            this.defaultStyles.ContourLineColor,
                            this.defaultStyles.ContourInterval,
                            false,
                            null,
                            null);
                        newItems.Add(item);
                    }

                    // The batch is added inside both scopes, so its change notifications are
                    // deferred with the rest.
                    this.itemCollection.AddRange(newItems);
                }
            }

            // The message appears only after the progress dialog and the deferred scope are
            // disposed.
            if (hasInvalidInput)
            {
                await this.ShowInvalidInputAsync();
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Shows the shared invalid-triangulation message used by both triangulation commands.
    /// </summary>
    private async Task ShowInvalidInputAsync()
    {
        await this.fileDialogService.RenameAsync(
            TriangulationResources.InvalidTriangulationInputMessage20180129,
            TriangulationResources.InvalidTriangulationInputCaption);
    }

    /// <summary>
    /// The batch contents are not inspected; the whole data provider state is queried again and
    /// both flags are pushed, even if unchanged, leaving the repeats to DistinctUntilChanged.
    /// </summary>
    private void OnItemsChanged(IReadOnlyList<IPayloadReceiver> items)
    {
        var hasEntities = this.dataProvider.HasEntities();
        this.hasEntitiesSubject.OnNext(hasEntities);
        var hasGroups = this.dataProvider.GetGroups().Any();
        this.hasGroupsSubject.OnNext(hasGroups);
    }
}
