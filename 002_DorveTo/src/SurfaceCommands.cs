/// <summary>
/// Registers the program's interface-to-implementation mappings in one pass through ApplyCommands,
/// which takes the ITypeRegistry to fill. Several implementations are registered under many
/// interfaces. GroupLayerRegistry backs eleven of them, LayerNameRegistry eight, and ItemFactory
/// four. Other classes in this program depend on these mappings. For example, SurveyItemExporter
/// asks for IListSelection and IMaterialPalette, which resolve here to LayerNameRegistry and
/// MaterialCatalog.
/// </summary>
internal static class SurfaceCommands
{
    public static void ApplyCommands(ITypeRegistry registry)
    {
        // MaterialCatalog is mapped twice: here as IMaterialNotifier, and again further down as
        // IMaterialPalette.
        registry.RegisterMapping<IMaterialNotifier, MaterialCatalog>();
        registry.RegisterMapping<IPumpable, LevelSelection>();
        registry.RegisterMapping<IFlushable, ChangeSource>();
        registry.RegisterMapping<IOrderResolver, IdOrderResolver>();
        registry.RegisterMapping<IItemCountStream, ItemFactory>();
        // LayerNameRegistry also serves list selection, position, naming settings and
        // coordinate-system interfaces below.
        registry.RegisterMapping<ITextFormatter, LayerNameRegistry>();
        // GroupLayerRegistry is mapped here twice in a row and again repeatedly below, covering
        // item lookup, change and event-stream interfaces.
        registry.RegisterMapping<IAttachable, GroupLayerRegistry>();
        registry.RegisterMapping<IMapLayerUpdater, GroupLayerRegistry>();
        registry.RegisterMapping<IReadinessCheck, ReentrancyGuard>();
        registry.RegisterMapping<IItemListProvider, GroupLayerRegistry>();
        registry.RegisterMapping<IItemAcceptor, GroupLayerRegistry>();
        registry.RegisterMapping<IStartable2, GroupLayerRegistry>();
        registry.RegisterMapping<FeatureLookup, ShapeBuilder>();
        registry.RegisterMapping<IImportValidator, ImportValidator>();
        registry.RegisterMapping<IIndexedSource, GroupLayerRegistry>();
        registry.RegisterMapping<IUndoManager, ChangeTracker>();
        registry.RegisterMapping<IMaterialPalette, MaterialCatalog>();
        registry.RegisterMapping<IIndexSource, LevelSelection>();
        registry.RegisterMapping<IProjectSettingsSink, LayerNameRegistry>();
        registry.RegisterMapping<ICollectionQuery, GroupLayerRegistry>();
        registry.RegisterMapping<IGuardState, ReentrancyGuard>();
        registry.RegisterMapping<IItemFactory, ItemFactory>();
        registry.RegisterMapping<IIdConverter, IdOrderResolver>();
        registry.RegisterMapping<IEntityVisitor, ItemFactory>();
        registry.RegisterMapping<IStyleWriter, ItemFactory>();
        registry.RegisterMapping<ILabelBuilder, ShapeBuilder>();
        registry.RegisterMapping<IUnitConverter, GroupLayerRegistry>();
        registry.RegisterMapping<IItemVisibility, VisibilityForwarder>();
        // EventSourceHub is mapped to DefaultEventSourceHub even though its name does not follow
        // the I-prefix pattern.
        registry.RegisterMapping<EventSourceHub, DefaultEventSourceHub>();
        registry.RegisterMapping<IItemResolver, GroupLayerRegistry>();
        registry.RegisterMapping<IChangeApplier, GroupLayerRegistry>();
        registry.RegisterMapping<IStateSource, ChangeSource>();
        registry.RegisterMapping<IListSelection, LayerNameRegistry>();
        registry.RegisterMapping<IHorizontalSystemProvider, LayerNameRegistry>();
        registry.RegisterMapping<IEventStreamProvider, GroupLayerRegistry>();
        registry.RegisterMapping<IPositionProvider, LayerNameRegistry>();
        registry.RegisterMapping<IProjectNamingSettings, LayerNameRegistry>();
        registry.RegisterMapping<IObservableList, ChangeTracker>();
        registry.RegisterMapping<IStartupService, AsyncInterceptor>();
        registry.RegisterMapping<IHorizontalSystemSource, LayerNameRegistry>();
        registry.RegisterMapping<ICoordinateSystemSink, LayerNameRegistry>();
        registry.RegisterMapping<ITerrainLensSettings, TerrainLensViewModel>();
        // The single-argument overload registers DrawingEventRouter by its own type rather than
        // through an interface.
        registry.RegisterMapping<DrawingEventRouter>();
    }
}
