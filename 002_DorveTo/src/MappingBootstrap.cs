/// <summary>
/// Registers interface-to-implementation mappings with the given ITypeRegistry, one RegisterMapping
/// call per pair, in a fixed order. Several implementations back more than one interface:
/// SelectionEvaluator alone answers over twenty of them, and ErrorReporter2, FileDialogService,
/// RibbonController, ProjectLoadingPresenter and DebugTextPresenter each appear twice. Whether
/// those interfaces share one instance depends on the registry. The last two calls register
/// ViewportInputBinder and BusyPeriodRecorder under their own types, so BusyPeriodRecorder can be
/// requested both as itself and as IDateRangeSource.
/// </summary>
internal static class MappingBootstrap
{
  public static void RegisterAllMappings(ITypeRegistry registry)
  {
    registry.RegisterMapping<IErrorReporter, ErrorReporter2>();
    registry.RegisterMapping<ErrorSink, RaygunErrorReporter>();
    registry.RegisterMapping<IAsyncCheck, ShutdownService>();
    registry.RegisterMapping<IStartStop, BackstageLayoutService>();
    registry.RegisterMapping<ICommandBinder, ShortcutBindings>();
    registry.RegisterMapping<ILabelSetter, ErrorReporter2>();
    registry.RegisterMapping<IWindowAttacher, WindowAttacher>();
    registry.RegisterMapping<IPropertyObservables, SelectionEvaluator>();
    registry.RegisterMapping<IBooNotifier, SelectionEvaluator>();
    registry.RegisterMapping<IRenderable2, SelectionEvaluator>();
    registry.RegisterMapping<IConnectionStreams, SelectionEvaluator>();
    registry.RegisterMapping<IFlagSource2, SelectionEvaluator>();
    registry.RegisterMapping<IStyleStateSource, SelectionEvaluator>();
    registry.RegisterMapping<IObservableFlags2, SelectionEvaluator>();
    registry.RegisterMapping<IConnectionState, SelectionEvaluator>();
    registry.RegisterMapping<ISelectionCountProvider, SelectionEvaluator>();
    registry.RegisterMapping<IReadinessSource, SelectionEvaluator>();
    registry.RegisterMapping<IColorable, SelectionEvaluator>();
    registry.RegisterMapping<IStatusPing, SelectionEvaluator>();
    registry.RegisterMapping<IStateObservables, SelectionEvaluator>();
    registry.RegisterMapping<IToolPermissions, SelectionEvaluator>();
    registry.RegisterMapping<ISelectionPolicy, SelectionEvaluator>();
    registry.RegisterMapping<IPlottable, SelectionEvaluator>();
    registry.RegisterMapping<IFlagObservables, SelectionEvaluator>();
    registry.RegisterMapping<IStatusStream, SelectionEvaluator>();
    registry.RegisterMapping<IStateStreams, SelectionEvaluator>();
    registry.RegisterMapping<IStateNotifier, SelectionEvaluator>();
    registry.RegisterMapping<IDialogService2, DialogService2>();
    registry.RegisterMapping<IBusyScope, BusyScopeCounter>();
    registry.RegisterMapping<gby, kuq>();
    registry.RegisterMapping<IAsyncSignal, RibbonController>();
    registry.RegisterMapping<IAsyncInitializer2, RibbonController>();
    registry.RegisterMapping<IRemoteGateway, ImportSettingsService>();
    registry.RegisterMapping<IDialogService, MessageBoxService>();
    registry.RegisterMapping<IFileResolver, FileDialogService>();
    registry.RegisterMapping<IImportJobUpdater, DispatchedPreprocessList>();
    registry.RegisterMapping<ITitleSetter, MessageForwarder>();
    registry.RegisterMapping<ITextFileService, FileDialogService>();
    registry.RegisterMapping<IProgressOperations, ProgressService>();
    registry.RegisterMapping<IEntryStore2, ProgressPresenter>();
    registry.RegisterMapping<ILocalSource, ProjectLoadingPresenter>();
    registry.RegisterMapping<IRenderLifecycle2, ProjectLoadingPresenter>();
    registry.RegisterMapping<IExceptionLogger, DispatchedExceptionLogger>();
    registry.RegisterMapping<IBoundsSetter, CursorCoordinatesDispatcher>();
    registry.RegisterMapping<IStringHandler, DebugTextPresenter>();
    registry.RegisterMapping<ISelectionSink, SelectionEvaluator>();
    registry.RegisterMapping<IViewEyeProvider, ScreenInfoProvider>();
    registry.RegisterMapping<ISessionService2, BackstageCommands>();
    registry.RegisterMapping<IFormSubmitter, StatisticsDialogService>();
    registry.RegisterMapping<IToastPresenter, ToastPresenter>();
    registry.RegisterMapping<IFlagSetter4, ViewportCompassBinder>();
    registry.RegisterMapping<IFlagSetter3, ViewportWatermarkBinder>();
    registry.RegisterMapping<ICursorSource, ViewportCursorSource>();
    registry.RegisterMapping<IClipboardService, TooltipPresenter>();
    registry.RegisterMapping<IColorMatrixProvider, ViewportColorSampler>();
    registry.RegisterMapping<IDateRangeSource, BusyPeriodRecorder>();
    registry.RegisterMapping<ILogWriter2, DebugTextPresenter>();
    registry.RegisterMapping<ViewportInputBinder>();
    registry.RegisterMapping<BusyPeriodRecorder>();
  }
}
