/// <summary>
/// Binds service types to implementing classes in an ITypeRegistry, with one RegisterMapping call
/// for each binding. Many classes back more than one service type, as noted at their first mapping.
/// No lifetime is given here, so whether such services resolve to one shared object is decided by
/// the registry.
/// </summary>
internal static class ServiceRegistrations
{
    public static void RegisterServices(ITypeRegistry registry)
    {
        registry.RegisterMapping<IStepController, ImportPreprocessor>();
        registry.RegisterMapping<IFileCleaner, FileNameAllocator>();
        registry.RegisterMapping<IAppVersionSource, VersionWatcher>();
        // ApplicationModeManager also backs IActionable further down.
        registry.RegisterMapping<IGuiModeSource, ApplicationModeManager>();
        registry.RegisterMapping<ICultureSetter, CultureSettings>();
        registry.RegisterMapping<IStatusMonitor, SubscriptionTracker>();
        registry.RegisterMapping<ITextStream, TextStream>();
        // CompanyLogoSettings is mapped again for IValidationSession.
        registry.RegisterMapping<ILogoPathSource, CompanyLogoSettings>();
        // SyncedValueHolder also serves ISourceFactory near the end.
        registry.RegisterMapping<IOptionsApplier, SyncedValueHolder>();
        // UserSession is bound to both the session interface and the selection-setter interface.
        registry.RegisterMapping<IUserSession, UserSession>();
        registry.RegisterMapping<ISelectionSetter, UserSession>();
        registry.RegisterMapping<ISettingsStore2, JsonSettingsStore>();
        registry.RegisterMapping<IInitializable, ApplyFlagAction>();
        registry.RegisterMapping<ISessionService, SyncCoordinator>();
        registry.RegisterMapping<IDropboxService3, DropboxProjectService>();
        registry.RegisterMapping<IAccountProfile, AccountProfile>();
        registry.RegisterMapping<IUserIdentity, ProjectIdentity>();
        // The implementation is named by its full namespace here.
        registry.RegisterMapping<DrawingStyle, DorveTo.Core.Engine.Logic.Impl.UserSetting.DrawingStylingSettingService>();
        // DocumentSession backs three service types: this one, IExecutionGate and IDocumentSession
        // at the end.
        registry.RegisterMapping<ICurrentValueSource, DocumentSession>();
        registry.RegisterMapping<IExecutionGate, DocumentSession>();
        registry.RegisterMapping<IActionable, ApplicationModeManager>();
        registry.RegisterMapping<IValidationRules2, ZalveRenService>();
        registry.RegisterMapping<IItemResolver2, TerrainSurfaceFactory>();
        registry.RegisterMapping<ICoordinateSystemFactory, HorizontalSystemFactory>();
        registry.RegisterMapping<IStringValidator, LandXmlImporter>();
        registry.RegisterMapping<IMessageFactory, CsvCoordinateImporter>();
        registry.RegisterMapping<ITextService, FileBrowserService>();
        // ResultStream serves progress dialogs and, further down, IChangeFeed.
        registry.RegisterMapping<IProgressDialogService, ResultStream>();
        registry.RegisterMapping<IRequestSubmitter, BatchQueryHandler>();
        registry.RegisterMapping<IChangeFeed, ResultStream>();
        registry.RegisterMapping<IExportFormatSelector, ExportFormatSink>();
        registry.RegisterMapping<INumberFormatter, CultureNumberFormatter>();
        registry.RegisterMapping<IFileDialogService, SurveyGateway>();
        // UpdateChecker is bound to the retry policy and the retry runner alike.
        registry.RegisterMapping<IRetryPolicy, UpdateChecker>();
        registry.RegisterMapping<IRetryRunner, UpdateChecker>();
        registry.RegisterMapping<IObservableNotifier, UsageReporter>();
        // Trace output goes to MessageLog3, while IErrorSource and ILogSink2 both go to ErrorLog.
        registry.RegisterMapping<ITraceWriter, MessageLog3>();
        registry.RegisterMapping<IProxySettings, ProxyConfigStore>();
        registry.RegisterMapping<IErrorSource, ErrorLog>();
        // ObservableToggle backs IToggleState, IAsyncToggle2 and IObservableFlags.
        registry.RegisterMapping<IToggleState, ObservableToggle>();
        registry.RegisterMapping<IMessageSender, CommandHandler>();
        registry.RegisterMapping<IDirtyCheck, ActivityMonitor>();
        registry.RegisterMapping<IAsyncCommands2, AsyncCommandSet>();
        registry.RegisterMapping<EventBus, SyncedValueStore>();
        registry.RegisterMapping<IMessageBus, MessageBus>();
        registry.RegisterMapping<IProjectBrowser, ProjectBrowser>();
        registry.RegisterMapping<IIdentityProvider, IdentitySettingsStore>();
        // The Dropbox keys are split across separate classes: connection store, storage service,
        // connection service, project service and storage adapter each take one key.
        registry.RegisterMapping<IDropboxConnectionService, DropboxConnectionStore>();
        registry.RegisterMapping<IDropboxService, DropboxStorageService>();
        registry.RegisterMapping<IProductCatalog, ProductBridge>();
        // ProjectStorageState also serves IProjectStorageState.
        registry.RegisterMapping<IEditableSlot, ProjectStorageState>();
        registry.RegisterMapping<IIndexed, DisposableTracker>();
        registry.RegisterMapping<ILocalizationService, SessionManager2>();
        registry.RegisterMapping<IConnectionControl, InterceptedService3>();
        registry.RegisterMapping<IDropboxService2, DropboxConnectionService>();
        registry.RegisterMapping<IValidationSession, CompanyLogoSettings>();
        registry.RegisterMapping<IAsyncToggle, ReloadCoordinator2>();
        registry.RegisterMapping<IUserProvider, VirtualMachineDetector>();
        registry.RegisterMapping<IGraphicsSettingsStore, SurveyorViewModel>();
        registry.RegisterMapping<ITaskRunner, InterceptedSurveyService>();
        registry.RegisterMapping<IFlightCommands, ViewportPresenter>();
        // LanguageService backs both ILocalization and ICultureSource.
        registry.RegisterMapping<ILocalization, LanguageService>();
        registry.RegisterMapping<IAsyncOperation, AsyncOperation>();
        registry.RegisterMapping<IAsyncCounter, InterceptedService2>();
        registry.RegisterMapping<IProxySettingsService, ProxySettingsService>();
        registry.RegisterMapping<IAsyncToggle2, ObservableToggle>();
        registry.RegisterMapping<InputModeFeatureService, InputModeAdapter>();
        registry.RegisterMapping<IAsyncCommands, InterceptedService>();
        registry.RegisterMapping<IGuiModeSource2, AppStateViewModel>();
        registry.RegisterMapping<ICultureSource, LanguageService>();
        registry.RegisterMapping<IAppVersionService, AppVersionProvider>();
        registry.RegisterMapping<IObservableFlags, ObservableToggle>();
        registry.RegisterMapping<IDropboxBrowser, DropboxStorageAdapter>();
        // RecentProjectStore also handles AccountEvents.
        registry.RegisterMapping<IProjectSource, RecentProjectStore>();
        // ProjectService is bound to three keys, IProjectService5, Cache2 and IRecoveryService,
        // while IProjectService itself goes to TemplateCatalog.
        registry.RegisterMapping<IProjectService5, ProjectService>();
        registry.RegisterMapping<IUnitSettings, MeasurementUnitSetBinder>();
        registry.RegisterMapping<IDateRangeRunner, PerformanceReporter>();
        registry.RegisterMapping<IProjectService, TemplateCatalog>();
        registry.RegisterMapping<IProjectStorageQuery, ProjectStorageResolver>();
        registry.RegisterMapping<Cache2, ProjectService>();
        registry.RegisterMapping<IProjectStorageState, ProjectStorageState>();
        registry.RegisterMapping<IRecoveryService, ProjectService>();
        registry.RegisterMapping<AccountEvents, RecentProjectStore>();
        // UnitSetTracker answers this key and the next two unit-related keys, and
        // RenderUnitObserver answers the two after them.
        registry.RegisterMapping<IUnitSettings2, UnitSetTracker>();
        registry.RegisterMapping<IMeasurementSystemSource, UnitSetTracker>();
        registry.RegisterMapping<IUnitSettable, UnitSetTracker>();
        registry.RegisterMapping<IUnitObservables, RenderUnitObserver>();
        registry.RegisterMapping<IRenderLifecycle, RenderUnitObserver>();
        registry.RegisterMapping<IMeasurementValidator, SurveyMapBuilder>();
        registry.RegisterMapping<IItemLookup2, TextValueFactory>();
        // TempFolderCleaner backs both IBrowserInfo and IAsyncRefreshable.
        registry.RegisterMapping<IBrowserInfo, TempFolderCleaner>();
        registry.RegisterMapping<IAsyncRefreshable, TempFolderCleaner>();
        registry.RegisterMapping<IProjectImporter, MissingFileResolver>();
        registry.RegisterMapping<IPointImporter, PointStatisticsExporter>();
        registry.RegisterMapping<ISettingsStore, ProjectSerializer>();
        registry.RegisterMapping<IItemRepository, TemplateStore>();
        registry.RegisterMapping<IWorkspaceOps, AppLauncher>();
        registry.RegisterMapping<IStateFlags, TerrainCreatorIpcClient>();
        registry.RegisterMapping<IPausable, PauseController>();
        registry.RegisterMapping<IWorkspaceState, WorkspaceState>();
        registry.RegisterMapping<ILogSink2, ErrorLog>();
        registry.RegisterMapping<ICultureSetter, CultureSettings>();
        registry.RegisterMapping<ISourceFactory, SyncedValueHolder>();
        registry.RegisterMapping<IEntryStore, ForwardingGateway>();
        registry.RegisterMapping<IDocumentSession, DocumentSession>();
        // These four calls take a single type argument, so each class is registered under itself
        // rather than behind a separate service type.
        registry.RegisterMapping<PositionSyncer>();
        registry.RegisterMapping<SubscriptionHandler>();
        registry.RegisterMapping<ProjectWatcher>();
        registry.RegisterMapping<StatusWatcher>();
    }
}
