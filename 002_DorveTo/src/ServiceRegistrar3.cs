/*
 * Maps service keys to the classes that implement them by calling RegisterMapping on the registry
 * it is given, one call per key. Most calls pair a key type with a class, and the last seven name
 * a single class. Many classes back several keys, and how those keys share objects is left to the
 * registry, since no lifetime is passed here. Each key type appears only once in the method, so no
 * two mappings compete for the same key.
 */
using Unity;
using PostSharp.Patterns.Threading;
using DorveTo.Vs.Engine.Logic.Impl.Drawing;
using DorveTo.Lib.Rendering.DrawTasks;

internal static class ServiceRegistrar3
{
    public static void RegisterComponents(ITypeRegistry registrations)
    {
        // Anything that asks for IServiceLocator is given ServiceContainer, not the registry
        // passed into this method.
        registrations.RegisterMapping<IServiceLocator, ServiceContainer>();
        registrations.RegisterMapping<ISnapCalculator, TickStepCalculator>();
        registrations.RegisterMapping<ITolerancePolicy, RouteSurveyor>();
        registrations.RegisterMapping<IMeshBuilder, CutFillReportProvider>();

        // ProjectInputController backs three keys: IInputModeGuard and IProjectModeProvider here,
        // and ITaskCommandSet further down. A change to that class touches all three contracts.
        registrations.RegisterMapping<IInputModeGuard, ProjectInputController>();
        registrations.RegisterMapping<IProjectModeProvider, ProjectInputController>();
        registrations.RegisterMapping<IInputHandlerFactory, InputHandlerFactory>();
        registrations.RegisterMapping<Notifier, InputSettingsHost>();

        // DrawingToolsViewModel has the most mappings of any class here. It takes these four keys
        // plus IToggleSource, IDrawingController, IAnalysisSettings and IEditTinModeService
        // further down, eight in all.
        registrations.RegisterMapping<ElevationGrid2, DrawingToolsViewModel>();
        registrations.RegisterMapping<ILineDrawingState, DrawingToolsViewModel>();
        registrations.RegisterMapping<IOffsetSettings, DrawingToolsViewModel>();
        registrations.RegisterMapping<IEditModeStore, DrawingToolsViewModel>();

        // DirtyStateTracker serves IDirtyState here and IBooleanSignal further down.
        registrations.RegisterMapping<IDirtyState, DirtyStateTracker>();
        registrations.RegisterMapping<DefaultStyles, StyleSettingService>();
        // SurveyPositionService is mapped again for IPointSelector further down.
        registrations.RegisterMapping<ISelectionFilterSource, SurveyPositionService>();
        registrations.RegisterMapping<IFileDownloader, TileStatsCalculator>();
        registrations.RegisterMapping<IStepRunner, ModeOptionsViewModel>();
        // ProjectStateProvider is mapped again for IPropertyNode among the import keys.
        registrations.RegisterMapping<IWorkflowRunner, ProjectStateProvider>();
        registrations.RegisterMapping<ICollectionStore, SelectionPublisher>();
        registrations.RegisterMapping<IProjectOperationsService, TerrainProjectStore>();
        registrations.RegisterMapping<IActivityState, StatusMonitor2>();
        registrations.RegisterMapping<IReprojectionService, ReprojectionService>();
        registrations.RegisterMapping<IPageCounter, SelectionSynchronizer>();
        registrations.RegisterMapping<IResettable3, ShutdownSequence>();
        registrations.RegisterMapping<IPathPlanner, PathTracer>();
        registrations.RegisterMapping<IAsyncSolver, SelectionBuilder>();
        // SelectionStore answers both IItemCollection3 and IRefreshable7 on consecutive lines.
        registrations.RegisterMapping<IItemCollection3, SelectionStore>();
        registrations.RegisterMapping<IRefreshable7, SelectionStore>();
        registrations.RegisterMapping<IDataProvider, VisibleItemSource>();
        registrations.RegisterMapping<IAsyncNameChecker, NoSelectionMessenger>();
        registrations.RegisterMapping<IGridCalculator, PathSampler>();
        registrations.RegisterMapping<IMovementRunner, ContourFinder>();
        registrations.RegisterMapping<IPointGenerator, NeighborSearch>();
        // ProjectContentPresenter also backs IBatchOperations and IProjectContentChanges further
        // down. ProfileOverlayPresenter, two lines below, likewise returns later for
        // IDrawingCommands and IFeedStreams.
        registrations.RegisterMapping<IStartable, ProjectContentPresenter>();
        registrations.RegisterMapping<IProjectItemNamer, ProjectItemNamer>();
        registrations.RegisterMapping<IItemProvider, ProfileOverlayPresenter>();
        // DrawingItemFactory fills three factory keys, so a consumer of any one of them reaches
        // the same class.
        registrations.RegisterMapping<IConverterFactory, DrawingItemFactory>();
        registrations.RegisterMapping<IEntityFactory, DrawingItemFactory>();
        registrations.RegisterMapping<IShapeFactory, DrawingItemFactory>();
        registrations.RegisterMapping<IRendererFactory, SurfaceBuilder>();
        registrations.RegisterMapping<IStatisticsProvider, GraphDepthCalculator>();
        registrations.RegisterMapping<IItemReceiver, ScopedTaskRunner>();
        // ObservableFilterSource's only constructor takes an IObservableList, so resolving this
        // key needs that list to be obtainable as well. No mapping for IObservableList appears in
        // this method.
        registrations.RegisterMapping<IDrawingStateSource, ObservableFilterSource>();
        registrations.RegisterMapping<IItemRepository2, SurveyImporter>();

        // IGroupProcessor, IStringFilter, IStringBatchProcessor and ILoadSuspender each go to a
        // separate class.
        registrations.RegisterMapping<IGroupProcessor, ImportPreprocessor2>();
        registrations.RegisterMapping<IStringFilter, FileImportService>();
        registrations.RegisterMapping<IPropertyNode, ProjectStateProvider>();
        registrations.RegisterMapping<ILoadSuspender, LoadSuspender>();
        registrations.RegisterMapping<IStringBatchProcessor, ImportCoordinator>();
        registrations.RegisterMapping<IAsyncLifecycle, ProjectSessionController>();
        registrations.RegisterMapping<ITaskCommandSet, ProjectInputController>();
        // The five numbered and unnumbered export keys go to five different classes.
        // ExportViewModel2 and TerrainExportService appear again below for IStatusStreams and
        // IStatusStreams2.
        registrations.RegisterMapping<IExportService, ProfileExporter>();
        registrations.RegisterMapping<IExportService3, SurveyExportHandler>();
        registrations.RegisterMapping<IExportService4, ExportViewModel2>();
        registrations.RegisterMapping<IReportBuilder, PdfReportGenerator>();
        registrations.RegisterMapping<IExportService2, TerrainExportService>();
        registrations.RegisterMapping<IExportService5, ExportService>();

        // ProfileController serves both IAsyncSession and IBooleanObservable.
        registrations.RegisterMapping<IAsyncSession, ProfileController>();
        registrations.RegisterMapping<IBooleanObservable, ProfileController>();
        registrations.RegisterMapping<IColorMapProvider, ProfileLineRenderer>();
        registrations.RegisterMapping<IStatusStreams2, TerrainExportService>();
        registrations.RegisterMapping<IStatusStreams, ExportViewModel2>();

        registrations.RegisterMapping<CutFillMapFeatureService, CutFillMapPresenter>();
        registrations.RegisterMapping<IMoveCommands, SectionExporter>();
        registrations.RegisterMapping<IPointSelector, SurveyPositionService>();
        registrations.RegisterMapping<IDrawingStyleEditor, SymbolStyleSynchronizer>();
        registrations.RegisterMapping<IToggleSource, DrawingToolsViewModel>();
        registrations.RegisterMapping<IDrawingController, DrawingToolsViewModel>();
        registrations.RegisterMapping<IAnalysisSettings, DrawingToolsViewModel>();
        registrations.RegisterMapping<IEditTinModeService, DrawingToolsViewModel>();
        registrations.RegisterMapping<IBooleanSignal, DirtyStateTracker>();
        registrations.RegisterMapping<ISurfaceSimplifier, ShapeEditor>();
        registrations.RegisterMapping<IProgressReporter2, IntersectionViewModel>();

        registrations.RegisterMapping<IMeasurementStyleService, StylingService>();
        registrations.RegisterMapping<IStatusNotifier, CutFillMapPresenter>();
        // ModeOptionsViewModel now holds three keys: IStepRunner above, plus IJobScheduler and
        // IEntryChangeSource.
        registrations.RegisterMapping<IJobScheduler, ModeOptionsViewModel>();
        registrations.RegisterMapping<IEntryChangeSource, ModeOptionsViewModel>();
        // MaterialListViewModel serves IMaterialStore here and IStyleStreams two lines down.
        registrations.RegisterMapping<IMaterialStore, MaterialListViewModel>();
        registrations.RegisterMapping<StockpileFeatureService, StockpileFeatureProvider>();
        registrations.RegisterMapping<IStyleStreams, MaterialListViewModel>();
        // PageCache covers both IAsyncControl and IPageState.
        registrations.RegisterMapping<IAsyncControl, PageCache>();
        registrations.RegisterMapping<IPageState, PageCache>();
        // The next four keys all go to ProjectSharingService2. IAccessPermissionValidator, just
        // after them, goes to ProjectSharingService, which is a separate class.
        registrations.RegisterMapping<DropboxProjectFeatureService, ProjectSharingService2>();
        registrations.RegisterMapping<IProjectOperations, ProjectSharingService2>();
        registrations.RegisterMapping<IChangeStream, ProjectSharingService2>();
        registrations.RegisterMapping<ISharingStatusProvider, ProjectSharingService2>();

        registrations.RegisterMapping<IAccessPermissionValidator, ProjectSharingService>();
        registrations.RegisterMapping<IActivatable2, ShareProjectNavigator>();
        registrations.RegisterMapping<IAnnotationStyler, AnnotationStyler>();
        registrations.RegisterMapping<IFlushable3, FlushCoordinator>();
        registrations.RegisterMapping<SurfaceFeatureService, SurveyCommands>();
        registrations.RegisterMapping<ITimedOperation, HullCalculator>();
        registrations.RegisterMapping<ILengthConverter, MeasurementService>();
        registrations.RegisterMapping<IScaleAnimator, TerrainModifierSync>();
        registrations.RegisterMapping<IEnumValueProvider, PointGridRunner>();
        registrations.RegisterMapping<IOptionCatalog, LayerItemManager>();
        registrations.RegisterMapping<ISelectionService, SelectionService>();
        // These four lines give ProfileOverlayPresenter and ProjectContentPresenter their second
        // and third keys, alternating between the two classes.
        registrations.RegisterMapping<IDrawingCommands, ProfileOverlayPresenter>();
        registrations.RegisterMapping<IBatchOperations, ProjectContentPresenter>();
        registrations.RegisterMapping<IFeedStreams, ProfileOverlayPresenter>();
        registrations.RegisterMapping<IProjectContentChanges, ProjectContentPresenter>();
        registrations.RegisterMapping<IAsyncStarter, TerrainModificationJob>();
        // TerrainLensViewModel2 serves ILensSettings and ITerrainLensChanges.
        // TerrainStatePresenter likewise serves IAccessService and ITerrainStateQueries.
        registrations.RegisterMapping<ILensSettings, TerrainLensViewModel2>();
        registrations.RegisterMapping<INamingSelectionService, NamingSelectionViewModel>();
        registrations.RegisterMapping<IBackgroundService, BackgroundService>();
        registrations.RegisterMapping<IAccessService, TerrainStatePresenter>();
        registrations.RegisterMapping<RasterOffsetFeatureService, OffsetItemsTask>();
        registrations.RegisterMapping<ITerrainLensChanges, TerrainLensViewModel2>();
        registrations.RegisterMapping<ITerrainStateQueries, TerrainStatePresenter>();
        // SurfaceStyleViewModel backs both IDisplaySettingsWriter and IPaletteObservables.
        registrations.RegisterMapping<IDisplaySettingsWriter, SurfaceStyleViewModel>();
        registrations.RegisterMapping<IPaletteObservables, SurfaceStyleViewModel>();
        registrations.RegisterMapping<ICoordinateSource, CoordinateSystemSelector>();
        registrations.RegisterMapping<IPlaybackController, HomePositionController>();
        registrations.RegisterMapping<IViewStateService, ViewStateService>();
        registrations.RegisterMapping<IAsyncInitializer3, SurveyItemExporter>();

        // The remaining seven calls each name one class, with no separate key type.
        registrations.RegisterMapping<AnnotationSynchronizer>();
        registrations.RegisterMapping<ProjectChangeRelay>();
        registrations.RegisterMapping<SelectionRelay>();
        registrations.RegisterMapping<LayerStyleCoordinator>();
        registrations.RegisterMapping<StyleChangeRelay>();
        registrations.RegisterMapping<ResourceSubscriptionManager>();
        registrations.RegisterMapping<IpcMessageHandler>();
    }
}
