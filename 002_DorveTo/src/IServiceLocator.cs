/// <summary>
/// Contract that hands out eighteen services, one parameterless getter each. Choose a getter by its
/// return type, for example IFileDialogService from GetAdapter, rather than by its name.
/// </summary>
internal interface IServiceLocator
{
    IStatusMonitor GetStatusMonitor();
    ICurrentValueSource GetCatalog();
    IMessageSender GetSelector();
    IDrawingStateSource GetFilter();
    ITimedEventSource GetConverter();
    IFlightController GetFormatter();
    IDrawingFactory GetValidator();
    GraphicsLayer GetBuilder();
    DrawingLayer GetRepository();
    IFileDialogService GetAdapter();
    IChangeApplier GetChangeApplier();
    IItemCollection3 GetMapper();
    IMeshBuilder GetSerializer();
    ISelectionState GetReader();
    IProjectStorageState GetWriter();
    IItemResolver GetCache();
    IClipboardService GetScheduler();
    IDocumentModel GetNotifier();
}
