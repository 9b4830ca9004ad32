/*
 * Runs an OperationTracker's loop on its own long-running task. CreateTracker marks an operation
 * as started on the tracker's synchronization context, and OnExecute marks it completed through
 * Complete. WaitForCompletion calls Dispose and returns the worker task, and WaitSynchronously
 * blocks until that task finishes.
 */
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

[DebuggerTypeProxy(typeof(TrackedOperation2.TrackedOperationDebugView))]
internal sealed class TrackedOperation2 : DeferredOperation<OperationTracker>
{
  private readonly Task _worker;
  private readonly OperationTracker _tracker;

  private TrackedOperation2(OperationTracker tracker) : base(tracker)
  {
    _tracker = tracker;
    // LongRunning asks the scheduler for a dedicated thread for the blocking loop.
    // CancellationToken.None means the loop cannot be cancelled before it starts.
    _worker = Task.Factory.StartNew(Run, CancellationToken.None, TaskCreationOptions.LongRunning | TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
  }

  private static OperationTracker CreateTracker()
  {
    var tracker = new OperationTracker();
    tracker.GetSynchronizationContext().OperationStarted();
    return tracker;
  }

  public OperationTracker GetTracker()
    { return _tracker; }

  private void Run()
  {
    // The using block disposes the tracker when RunLoop returns or throws.
    using (GetTracker())
      {
        GetTracker().RunLoop();
      }
  }

  private void Complete()
  {
    // This call balances the OperationStarted call made in CreateTracker.
    GetTracker().GetSynchronizationContext().OperationCompleted();
  }

  public Task WaitForCompletion()
  {
    Dispose();
    return _worker;
  }

  public void WaitSynchronously()
  {
    TaskExtensions3.GetResultSync(WaitForCompletion());
  }

  protected override void OnExecute(OperationTracker tracker)
  {
    Complete();
  }

  public TaskFactory GetTaskFactory()
    { return GetTracker().GetTaskFactory(); }

  /// <summary>
  /// Lets the debugger show the tracker and the worker task.
  /// </summary>
  [DebuggerNonUserCode]
  internal sealed class TrackedOperationDebugView
  {
    private readonly TrackedOperation2 _operation;

    public TrackedOperationDebugView(TrackedOperation2 operation)
      { _operation = operation; }

    public OperationTracker GetTrackerForView()
      { return _operation.GetTracker(); }

    public object GetWorkerForView()
      { return _operation._worker; }
  }
}
