/// <summary>
/// Binds each service type the layer code resolves to a concrete implementation, in one pass over
/// the given registry and with no other state or logic. Several implementation types answer more
/// than one service. CaptureController backs seven, CameraController and SurveyGridController four
/// each, PositionTracker three, and a number of others two. Each service type appears only once, so
/// no later line overrides an earlier one.
/// </summary>
internal static class LayerRegistrar
{
    /// <summary>
    /// Calls RegisterMapping once per pair, with the service type first and the implementation
    /// second, and returns nothing. Registering these pairs is the method's whole effect.
    /// </summary>
    public static void RegisterLayerTypes(ITypeRegistry registry)
    {
        // StaThreadHost answers task scheduling here and the unhandled exception relay at the end
        // of this method; its thread's message-pump window is a stand-in.
        registry.RegisterMapping<ITaskScheduling, StaThreadHost>();
        registry.RegisterMapping<IBufferSink2, MessagePumpWindow>();
        // This is the first of seven services mapped to CaptureController; the others are
        // IFlagSource3, IRecordingStatus, DialogService, IGraphicsState, IResettable2 and
        // IWindowController.
        registry.RegisterMapping<IVisibility, CaptureController>();
        registry.RegisterMapping<IFlagSource3, CaptureController>();
        // OverlayRenderer answers both this service and ExtentSource.
        registry.RegisterMapping<IGraticuleStyle, OverlayRenderer>();
        // CameraController also answers IViewportService, IBatchControl and IViewportModeProvider
        // further down.
        registry.RegisterMapping<IFlightController, CameraController>();
        registry.RegisterMapping<IRecordingStatus, CaptureController>();
        registry.RegisterMapping<IViewportService, CameraController>();
        // StatusMonitor answers both this service and IRefreshable6.
        registry.RegisterMapping<ITimedEventSource, StatusMonitor>();
        registry.RegisterMapping<IDrawingFactory, SurveyDrawingFactory>();
        registry.RegisterMapping<GraphicsLayer, ItemVisitor4>();
        registry.RegisterMapping<EdgeColorizer, PositionTarget>();
        // SurveyGridController is also registered for IDocumentModel, IBoundsProvider and
        // AnnotationSource.
        registry.RegisterMapping<ICoordinateSystemTarget, SurveyGridController>();
        registry.RegisterMapping<IDocumentModel, SurveyGridController>();
        // FeatureTarget answers both this service and IGeometryEditor.
        registry.RegisterMapping<ISelectionState, FeatureTarget>();
        registry.RegisterMapping<IValueResolver, DistanceFilter>();
        registry.RegisterMapping<DrawingLayer, ObjectVisibilityHandler>();
        registry.RegisterMapping<IObservableSource, ProfileTarget>();
        registry.RegisterMapping<DialogService, CaptureController>();
        registry.RegisterMapping<IObjectSource, ObjectAccessor>();
        registry.RegisterMapping<IGraphicsState, CaptureController>();
        registry.RegisterMapping<ISelectionModel, TileLoader>();
        // TerrainTileLayer backs both this service and IConverterResolver.
        registry.RegisterMapping<IGraphicsController, TerrainTileLayer>();
        registry.RegisterMapping<IConverterResolver, TerrainTileLayer>();
        registry.RegisterMapping<IBatchControl, CameraController>();
        registry.RegisterMapping<IBoundsProvider, SurveyGridController>();
        registry.RegisterMapping<AnnotationSource, SurveyGridController>();
        registry.RegisterMapping<IValueConverter2, GeometryTransformer>();
        registry.RegisterMapping<IRefreshable6, StatusMonitor>();
        registry.RegisterMapping<IGeometryEditor, FeatureTarget>();
        registry.RegisterMapping<IToggleSetting, RectangleSelectionTool>();
        // BlockLayerTarget backs both BlockSource and IItemSelectionState.
        registry.RegisterMapping<BlockSource, BlockLayerTarget>();
        registry.RegisterMapping<IItemSelectionState, BlockLayerTarget>();
        registry.RegisterMapping<IViewportModeProvider, CameraController>();
        // PositionTracker also serves IStartable3 and GridLayerTarget.
        registry.RegisterMapping<ICameraState, PositionTracker>();
        registry.RegisterMapping<IStartable3, PositionTracker>();
        registry.RegisterMapping<ExtentSource, OverlayRenderer>();
        // TelemetryReporter serves both ExtentTarget and ITracingScope.
        registry.RegisterMapping<ExtentTarget, TelemetryReporter>();
        registry.RegisterMapping<ITracingScope, TelemetryReporter>();
        registry.RegisterMapping<IResettable2, CaptureController>();
        registry.RegisterMapping<GridLayerTarget, PositionTracker>();
        registry.RegisterMapping<IUnhandledExceptionRelay, StaThreadHost>();
        registry.RegisterMapping<IWindowController, CaptureController>();
        // The scene's own parts that the layer types above take: camera and scene access, the
        // gizmos, the item remover, the sync root, the render surface and the per-kind renderers.
        registry.RegisterMapping<IMapController, SynchronizedSceneProxy>();
        // Uses the same implementation as IMapController just above.
        registry.RegisterMapping<ISnapshotSource, SynchronizedSceneProxy>();
        registry.RegisterMapping<GizmoFactory, GeometryFactory>();
        registry.RegisterMapping<IStyleWriter2, LockedSurveyAdapter>();
        registry.RegisterMapping<IVisitor, EventRouter>();
        registry.RegisterMapping<IItemLookup, DocumentLoader>();
        // LockProvider backs both ExecutionContext and IStateFactory.
        registry.RegisterMapping<ExecutionContext, LockProvider>();
        registry.RegisterMapping<IStateFactory, LockProvider>();
        registry.RegisterMapping<ChangeNotifier, ActivationFlag>();
        registry.RegisterMapping<IRefreshTrigger, SynchronizedSceneUpdater>();
        registry.RegisterMapping<IFormSection, RenderSurface>();
        registry.RegisterMapping<IPaletteSettings, PaletteRenderSettings>();
        registry.RegisterMapping<IScopeTracer, CacheAdapter>();
        registry.RegisterMapping<IVersionComparer, ShaderProgramLoader>();
        // GlRenderState answers both IIntegerCommands and IFlagSource.
        registry.RegisterMapping<IIntegerCommands, GlRenderState>();
        registry.RegisterMapping<IFlagSource, GlRenderState>();
        registry.RegisterMapping<IStreamSerializer, TextLayout>();
        registry.RegisterMapping<IGridCellInfo, SkyboxTexture>();
        registry.RegisterMapping<IControlBindings, MarkerRenderer>();
        registry.RegisterMapping<IListenerRegistry, MeshBufferRenderer>();
        registry.RegisterMapping<IEventSubscriber2, GridTerrainRenderer>();
        registry.RegisterMapping<IHandlerCommands, ColorSettingsRenderer>();
        registry.RegisterMapping<IDragHandler, UpdateViewModel>();
        registry.RegisterMapping<IItemDispatcher, ItemQuadRenderer>();
        registry.RegisterMapping<IWorkQueue, ColorStateRenderer>();
        registry.RegisterMapping<JbcHandlerType, SensorViewModel>();
        registry.RegisterMapping<IRenderer, ConditionalRouter>();
        registry.RegisterMapping<EtdHandlerType, TextOverlayRenderer>();
        // MapRenderer backs both IEditSession and CalibrationModel, and AlertViewModel below
        // likewise backs two services.
        registry.RegisterMapping<IEditSession, MapRenderer>();
        registry.RegisterMapping<CalibrationModel, MapRenderer>();
        registry.RegisterMapping<IHistoryBuffer, AlertViewModel>();
        registry.RegisterMapping<IFlushable2, AlertViewModel>();
    }
}
