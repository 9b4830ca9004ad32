/// <summary>
/// Wrap delegate (i.e. EventHandlers for subscribe/unsubscribe) in IDisposable.
/// To be used as return value of methods where caller can use 'using' to auto-dispose.
/// </summary>
internal sealed class SyncEventWaiter : System.IDisposable
{
  private readonly System.Action _tearOff;
  private readonly System.Action _tearIn;

  /// <summary>
  /// The constructor attaches the handler at once through the first delegate. The second delegate
  /// is stored so it can detach the same handler instance later.
  /// </summary>
  private SyncEventWaiter(System.Action<System.EventHandler> tearOff, System.Action<System.EventHandler> tearIn, int maxWaitMs)
  {
    var timeoutMs = maxWaitMs;
    var syncEvent = new System.Threading.AutoResetEvent(false);

    // The auto-reset event is signalled the first time the event is raised. Each later raise sets
    // it again.
    System.EventHandler handler = (sender, e) => syncEvent.Set();
    // WaitOne returns when the event is signalled or after maxWaitMs, whichever comes first. A
    // value of -1 waits with no time limit.
    this._tearOff = () => syncEvent.WaitOne(timeoutMs);
    this._tearIn = () => tearIn(handler);

    // hookup
    tearOff(handler);
  }

  /// <summary>
  /// While hooked-up, disposing blocks until the event handler has been triggered
  /// or the given delay has passed, then the event handler is unhooked.
  /// </summary>
  public static SyncEventWaiter Create(System.Action<System.EventHandler> tearOff, System.Action<System.EventHandler> tearIn, int maxWaitMs)
  {
    return new SyncEventWaiter(tearOff, tearIn, maxWaitMs);
  }

  public void Dispose()
  {
    // Waiting comes before detaching, so a raise that happens during the wait still ends the wait.
    this._tearOff(); // blocking calls: it's up to the user to call dispose maybe on the task/thread threadpool level

    this._tearIn();
  }
}
