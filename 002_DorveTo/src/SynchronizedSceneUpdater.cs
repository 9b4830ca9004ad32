/*
 * Runs a fixed sequence of stop, refresh and reset calls on the injected services as one step. It
 * holds a lock on the execution context's sync root, so no other code locking that object runs in
 * between.
 */
using System.Threading;

internal sealed class SynchronizedSceneUpdater : IRefreshTrigger
{
	/// <summary>
	/// Supplies the object locked during Trigger; code that must not overlap a refresh has to lock
	/// the same root.
	/// </summary>
	private readonly ExecutionContext executionContext;

	private readonly IControlBindings controlBindings;

	private readonly IListenerRegistry listenerRegistry;

	private readonly IEventSubscriber2 eventSubscriber;

	private readonly IHandlerCommands handlerCommands;

	private readonly IDragHandler dragHandler;

	private readonly IItemDispatcher itemDispatcher;

	private readonly IPaletteSettings paletteSettings;

	private readonly IWorkQueue workQueue;

	private readonly JbcHandlerType jbcHandler;

	private readonly IRenderer renderer;

	private readonly EtdHandlerType etdHandler;

	/// <summary>
	/// Initializes a new instance of class <see cref="SynchronizedSceneUpdater"/>.
	/// </summary>
	public SynchronizedSceneUpdater(ExecutionContext executionContext, IControlBindings controlBindings, IListenerRegistry listenerRegistry, IEventSubscriber2 eventSubscriber, IHandlerCommands handlerCommands, IDragHandler dragHandler, IItemDispatcher itemDispatcher, IPaletteSettings paletteSettings, IWorkQueue workQueue, JbcHandlerType jbcHandler, IRenderer renderer, EtdHandlerType etdHandler)
	{
		this.executionContext = executionContext;
		this.controlBindings = controlBindings;
		this.listenerRegistry = listenerRegistry;
		this.eventSubscriber = eventSubscriber;
		this.handlerCommands = handlerCommands;
		this.dragHandler = dragHandler;
		this.itemDispatcher = itemDispatcher;
		this.paletteSettings = paletteSettings;
		this.workQueue = workQueue;
		this.jbcHandler = jbcHandler;
		this.renderer = renderer;
		this.etdHandler = etdHandler;
	}

	void IRefreshTrigger.Trigger()
	{
		// Read once, so the same object is both entered and exited.
		object sync = executionContext.GetSyncRoot();
		bool lockTaken = false;
		try
		{
			// This overload sets lockTaken only when the lock is actually acquired, so finally
			// releases it only in that case.
			Monitor.Enter(sync, ref lockTaken);

			// The calls run strictly in this order; if one throws, the remaining ones are skipped,
			// but the lock is still released.
			controlBindings.Stop();
			listenerRegistry.Activate();
			eventSubscriber.RaiseSecondEvent();
			handlerCommands.Save();
			renderer.Clear();
			etdHandler.RefreshOverlays();
			itemDispatcher.Redo();
			dragHandler.CancelDrag();
			workQueue.Stop();
			jbcHandler.Stop();
		}
		finally
		{
			if (lockTaken)
				Monitor.Exit(sync);
		}
	}
}
