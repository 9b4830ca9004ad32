/// <summary>
/// Stores eighteen service references given to the constructor and hands each one back unchanged
/// through its own getter, as its IServiceLocator implementation. Nothing is created, checked or
/// replaced after construction, so a null argument comes back as null. The getter names do not
/// follow the returned types: for example, GetCatalog returns the ICurrentValueSource, GetSelector
/// returns the IMessageSender, and GetNotifier returns the IDocumentModel. Callers therefore go by
/// return type. Each constructor parameter has its own distinct type, so the argument order differs
/// from the field order without ambiguity.
/// </summary>
internal sealed class ServiceContainer : IServiceLocator
{
    private readonly ICurrentValueSource _currentValueSource;
    private readonly IStatusMonitor _statusMonitor;
    private readonly IMessageSender _messageSender;
    private readonly IDrawingStateSource _drawingStateSource;
    private readonly ITimedEventSource _timedEventSource;
    private readonly ISelectionState _selectionState;
    private readonly GraphicsLayer _graphicsLayer;
    private readonly DrawingLayer _drawingLayer;
    private readonly IFileDialogService _fileDialogService;
    private readonly IFlightController _flightController;
    private readonly IDrawingFactory _drawingFactory;
    private readonly IItemResolver _itemResolver;
    private readonly IClipboardService _clipboardService;
    private readonly IChangeApplier _changeApplier;
    private readonly IItemCollection3 _itemCollection;
    private readonly IProjectStorageState _projectStorageState;
    private readonly IMeshBuilder _meshBuilder;
    private readonly IDocumentModel _documentModel;

    public ServiceContainer(
        IStatusMonitor statusMonitor,
        ICurrentValueSource currentValueSource,
        IMessageSender messageSender,
        IDrawingStateSource drawingStateSource,
        ITimedEventSource timedEventSource,
        IFlightController flightController,
        ISelectionState selectionState,
        IFileDialogService fileDialogService,
        IItemResolver itemResolver,
        IChangeApplier changeApplier,
        IItemCollection3 itemCollection,
        IProjectStorageState projectStorageState,
        IMeshBuilder meshBuilder,
        IClipboardService clipboardService,
        DrawingLayer drawingLayer,
        IDrawingFactory drawingFactory,
        GraphicsLayer graphicsLayer,
        IDocumentModel documentModel
        )
    {
        _statusMonitor = statusMonitor;
        _messageSender = messageSender;
        _drawingStateSource = drawingStateSource;
        _timedEventSource = timedEventSource;
        _flightController = flightController;
        _selectionState = selectionState;
        _fileDialogService = fileDialogService;
        _itemResolver = itemResolver;
        _changeApplier = changeApplier;
        _itemCollection = itemCollection;
        _projectStorageState = projectStorageState;
        _meshBuilder = meshBuilder;
        _clipboardService = clipboardService;
        _drawingLayer = drawingLayer;
        _drawingFactory = drawingFactory;
        _graphicsLayer = graphicsLayer;
        _currentValueSource = currentValueSource;
        _documentModel = documentModel;
    }

    public ICurrentValueSource GetCatalog()
    {
        return _currentValueSource;
    }

    public IStatusMonitor GetStatusMonitor()
    {
        return _statusMonitor;
    }

    public IMessageSender GetSelector()
    {
        return _messageSender;
    }

    public IDrawingStateSource GetFilter()
    {
        return _drawingStateSource;
    }

    public ITimedEventSource GetConverter()
    {
        return _timedEventSource;
    }

    public ISelectionState GetReader()
    {
        return _selectionState;
    }

    public GraphicsLayer GetBuilder()
    {
        return _graphicsLayer;
    }

    public DrawingLayer GetRepository()
    {
        return _drawingLayer;
    }

    public IFileDialogService GetAdapter()
    {
        return _fileDialogService;
    }

    public IFlightController GetFormatter()
    {
        return _flightController;
    }

    public IDrawingFactory GetValidator()
    {
        return _drawingFactory;
    }

    public IItemResolver GetCache()
    {
        return _itemResolver;
    }

    public IClipboardService GetScheduler()
    {
        return _clipboardService;
    }

    public IChangeApplier GetChangeApplier()
    {
        return _changeApplier;
    }

    public IItemCollection3 GetMapper()
    {
        return _itemCollection;
    }

    public IProjectStorageState GetWriter()
    {
        return _projectStorageState;
    }

    public IMeshBuilder GetSerializer()
    {
        return _meshBuilder;
    }

    public IDocumentModel GetNotifier()
    {
        return _documentModel;
    }
}
