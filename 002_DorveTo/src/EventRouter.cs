/// <summary>
/// Routes each visited message or item to one collaborator under the execution context's lock, then
/// signals a change. An idle message makes the renderer draw a frame. Every other Visit overload
/// casts its argument through object to a concrete type and passes it to one detach, unsubscribe,
/// remove or preview call on an injected service. The call and its NotifyChanged run inside the
/// same lock, so listeners hear of a change only after the work is done, and no other Visit on the
/// same context can run in between.
/// </summary>
internal sealed class EventRouter : IVisitor {
    private readonly ExecutionContext context;
    private readonly IControlBindings controlBindings;
    private readonly ChangeNotifier changeNotifier;
    private readonly IEventSubscriber2 eventSubscriber;
    private readonly IHandlerCommands handlerCommands;
    private readonly IDragHandler dragHandler;
    private readonly IItemDispatcher itemDispatcher;
    private readonly IWorkQueue workQueue;
    private readonly JbcHandlerType markerStyleHandler;
    private readonly IRenderer renderer;
    private readonly EtdHandlerType etdHandler;
    /// <summary>
    /// All eleven dependencies are stored as given, with no null checks, so a missing one surfaces
    /// only when the Visit that uses it runs.
    /// </summary>
    public EventRouter(ExecutionContext context, IControlBindings controlBindings, ChangeNotifier changeNotifier, IEventSubscriber2 eventSubscriber, IHandlerCommands handlerCommands, IDragHandler dragHandler, IItemDispatcher itemDispatcher, IWorkQueue workQueue, JbcHandlerType markerStyleHandler, IRenderer renderer, EtdHandlerType etdHandler) {
        this.context = context;
        this.controlBindings = controlBindings;
        this.changeNotifier = changeNotifier;
        this.eventSubscriber = eventSubscriber;
        this.handlerCommands = handlerCommands;
        this.dragHandler = dragHandler;
        this.itemDispatcher = itemDispatcher;
        this.workQueue = workQueue;
        this.markerStyleHandler = markerStyleHandler;
        this.renderer = renderer;
        this.etdHandler = etdHandler;
    }
    void IVisitor.Visit(IdleMessage message) {
        lock (context.GetSyncRoot()) {
            renderer.DrawFrame(message);
            changeNotifier.NotifyChanged();
        }
    }
    void IVisitor.Visit(IVisibleItem3 item) {
        lock (context.GetSyncRoot()) {
            // The cast through object compiles for any interface-to-class pair, but it throws
            // InvalidCastException at run time if the item is not a MarkerViewModel. The same
            // holds for the cast in every overload below, and in that case the change notice is
            // skipped.
            controlBindings.Detach((MarkerViewModel)(object)item);
            changeNotifier.NotifyChanged();
        }
    }
    void IVisitor.Visit(IPolygonShape shape) {
        lock (context.GetSyncRoot()) {
            eventSubscriber.Unsubscribe((GwmArgs)(object)shape);
            changeNotifier.NotifyChanged();
        }
    }
    void IVisitor.Visit(IRenderable renderable) {
        lock (context.GetSyncRoot()) {
            handlerCommands.Preview((ColorSettingsModel)(object)renderable);
            changeNotifier.NotifyChanged();
        }
    }
    void IVisitor.Visit(IMarkerShape shape) {
        lock (context.GetSyncRoot()) {
            dragHandler.RemoveDragListener((ShapeRenderer)(object)shape);
            changeNotifier.NotifyChanged();
        }
    }
    void IVisitor.Visit(ITextShape shape) {
        lock (context.GetSyncRoot()) {
            etdHandler.RemoveOverlay((EtdArgs)(object)shape);
            changeNotifier.NotifyChanged();
        }
    }
    void IVisitor.Visit(Dimension dimension) {
        lock (context.GetSyncRoot()) {
            itemDispatcher.RemoveItem((FomArgs)(object)dimension);
            changeNotifier.NotifyChanged();
        }
    }
    void IVisitor.Visit(IColoredItem item) {
        lock (context.GetSyncRoot()) {
            workQueue.Detach((ColorStateNotifier)(object)item);
            changeNotifier.NotifyChanged();
        }
    }
    void IVisitor.Visit(IColorItem item) {
        lock (context.GetSyncRoot()) {
            markerStyleHandler.RemoveResult((MarkerStyle)(object)item);
            changeNotifier.NotifyChanged();
        }
    }
}
