using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// A single-threaded loop for async work: what is posted to its synchronization context or
/// scheduled on its task factory runs, in order, on the thread that runs the loop. The loop ends
/// once every operation that was started on the context has completed.
/// </summary>
internal sealed class OperationTracker : IDisposable
{
    private readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> _queue =
        new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();
    private readonly TrackerContext _context;
    private readonly TrackerScheduler _scheduler;
    private readonly TaskFactory _factory;
    private int _outstandingOperations;

    public OperationTracker()
    {
        _context = new TrackerContext(this);
        _scheduler = new TrackerScheduler(this);
        _factory = new TaskFactory(CancellationToken.None, TaskCreationOptions.HideScheduler, TaskContinuationOptions.HideScheduler, _scheduler);
    }

    /// <summary>
    /// The loop whose context is the current one, or null.
    /// </summary>
    public static OperationTracker GetInstance()
    {
        return (SynchronizationContext.Current as TrackerContext)?.Tracker;
    }

    /// <summary>
    /// Runs the action on a new loop on this thread and returns when it, and all it started on the
    /// loop, has completed; its exception is thrown here.
    /// </summary>
    public static void RunOnCurrentThread(Func<Task> action)
    {
        using (var tracker = new OperationTracker())
        {
            tracker._context.OperationStarted();
            Task task = tracker._factory.StartNew(action).Unwrap();
            task.ContinueWith(_ => tracker._context.OperationCompleted(), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            tracker.RunLoop();
            task.GetAwaiter().GetResult();
        }
    }

    public SynchronizationContext GetSynchronizationContext()
    {
        return _context;
    }

    public SynchronizationContext CreateSynchronizationContext()
    {
        return _context;
    }

    public TaskFactory GetTaskFactory()
    {
        return _factory;
    }

    /// <summary>
    /// Runs the queued work on this thread, with the loop's context as the current one, until the
    /// last started operation completes.
    /// </summary>
    public void RunLoop()
    {
        SynchronizationContext previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(_context);
        try
        {
            foreach (KeyValuePair<SendOrPostCallback, object> item in _queue.GetConsumingEnumerable())
            {
                item.Key(item.Value);
            }
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
    }

    public void Dispose()
    {
        _queue.Dispose();
    }

    private void Enqueue(SendOrPostCallback callback, object state)
    {
        _queue.Add(new KeyValuePair<SendOrPostCallback, object>(callback, state));
    }

    private sealed class TrackerContext : SynchronizationContext
    {
        public TrackerContext(OperationTracker tracker)
        {
            Tracker = tracker;
        }

        public OperationTracker Tracker { get; }

        public override void Post(SendOrPostCallback d, object state)
        {
            Tracker.Enqueue(d, state);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (GetInstance() == Tracker)
            {
                d(state);
                return;
            }
            Tracker._factory.StartNew(() => d(state)).Wait();
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref Tracker._outstandingOperations);
        }

        public override void OperationCompleted()
        {
            if (Interlocked.Decrement(ref Tracker._outstandingOperations) == 0)
            {
                Tracker._queue.CompleteAdding();
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    private sealed class TrackerScheduler : TaskScheduler
    {
        private readonly OperationTracker _tracker;

        public TrackerScheduler(OperationTracker tracker)
        {
            _tracker = tracker;
        }

        public override int MaximumConcurrencyLevel => 1;

        protected override void QueueTask(Task task)
        {
            _tracker.Enqueue(state => TryExecuteTask((Task)state), task);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return GetInstance() == _tracker && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return Array.Empty<Task>();
        }
    }
}
