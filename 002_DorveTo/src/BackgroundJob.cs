/*
 * Tracks a job's lifecycle with three manual-reset events: signalled, stopped and finished.
 * StartAsync marks the job current on its thread and switches it to async mode. It then runs
 * ExecuteAsync and calls Finish. If the job was already signalled, it skips the work and calls
 * Finish directly. Finish holds the same lock as Subscribe, so each handler either joins the
 * Completed event or runs at once if the job has already stopped. The wait methods block on the
 * finished event. The Create factories wrap delegates, routines or named methods in a DelegateJob.
 */
#region Namespaces
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
#endregion

internal abstract partial class BackgroundJob
{
    /// <summary>
    /// Raised by Finish inside the lock, after the stopped event is set and before the finished
    /// event is set.
    /// </summary>
    private event ItemHandler Completed;
    /// <summary>
    /// Set last in Finish, so the wait methods and IsFinished can return without touching the
    /// events.
    /// </summary>
    private bool _ended;
    private object _syncRoot = new object();
    /// <summary>
    /// Signalled marks a SignalReady call or a failure, stopped is set first in Finish, and
    /// finished is set once handlers have run; nothing here resets them.
    /// </summary>
    private ManualResetEvent _signalledEvent = new ManualResetEvent(false);
    private ManualResetEvent _finishedEvent = new ManualResetEvent(false);
    private ManualResetEvent _stoppedEvent = new ManualResetEvent(false);
    public string DisplayName;
    /// <summary>
    /// Lowered by one each time RequestAsync, WaitCompleted or WaitFor is entered on a job that has
    /// not ended.
    /// </summary>
    public volatile int WaitCount;
    /// <summary>
    /// Where the job stands when a work queue sorts its ready jobs (WorkQueue.SortQueue): lowest first.
    /// </summary>
    public int Rank;
    /// <summary>
    /// Set only by StartAsync; while false, SignalReady ends the job itself.
    /// </summary>
    private bool _isAsync;
    /// <summary>
    /// Per-thread job last started by StartAsync on that thread; Finish clears it only if it still
    /// points at this job.
    /// </summary>
    [ThreadStatic]
    private static BackgroundJob _current;
    private bool _disposed;

    protected abstract Task ExecuteAsync();
    public abstract Task<TResult> RequestAsync<TResult>();
    public abstract TResult WaitFor<TResult>(float seconds);
    public abstract object GetStateObject();
    public abstract TResult WaitForValue<TResult>(float seconds, TResult defaultValue);

    public void Subscribe(ItemHandler handler)
    {
        lock (_syncRoot)
        {
            // Checking stopped under the lock Finish holds means a late subscriber is called
            // immediately instead of being lost.
            if (ManualResetEventExtensions.WaitForSignal(_stoppedEvent, 0))
            {
                handler(this);
            }
            else
            {
                this.Completed += handler;
            }
        }
    }
    public void Unsubscribe(ItemHandler handler)
    {
        lock (_syncRoot)
        {
            this.Completed -= handler;
        }
    }
    private void Finish()
    {
        lock (_syncRoot)
        {
            // Finished is set after the handlers, so waiters wake only once every Completed
            // handler has returned.
            this._stoppedEvent.Set();
            this.Completed?.Invoke(this);
            this._finishedEvent.Set();
            if (_current == this)
            {
                _current = null;
            }
            this._ended = true;
        }
    }
    public static BackgroundJob GetCurrent()
    {
        return _current;
    }
    public bool IsSignalled()
    {
        return ManualResetEventExtensions.WaitForSignal(this._signalledEvent, 0);
    }
    public bool IsFinished()
    {
        return (this._ended || ManualResetEventExtensions.WaitForSignal(this._finishedEvent, 0));
    }
    public bool IsStopped()
    {
        return ManualResetEventExtensions.WaitForSignal(this._stoppedEvent, 0);
    }
    public bool IsCompletedSuccessfully()
    {
        return (ManualResetEventExtensions.WaitForSignal(this._stoppedEvent, 0) && !ManualResetEventExtensions.WaitForSignal(this._signalledEvent, 0));
    }
    public bool HasSignalledAndEnded()
    {
        return (ManualResetEventExtensions.WaitForSignal(this._stoppedEvent, 0) && ManualResetEventExtensions.WaitForSignal(this._signalledEvent, 0));
    }
    public void SignalReady()
    {
        this._signalledEvent.Set();
        // Nothing else would call Finish for a job that was never started, so a synchronous job
        // ends here; an async job is ended by StartAsync.
        if (!this._isAsync)
        {
            this.Finish();
        }
    }
    public void SignalAndWaitCompleted()
    {
        SignalReady();
        if (this._isAsync)
        {
            WaitCompleted();
        }
    }
    public void SignalAndWaitFor(float seconds)
    {
        SignalReady();
        if (this._isAsync)
        {
            WaitFor(seconds);
        }
    }
    public async Task RequestAsync()
    {
        if (this._ended)
        {
            return;
        }

        this.WaitCount--;
        await WaitHandleAsync.WaitAsync(this._finishedEvent);
    }
    public void WaitCompleted()
    {
        if (this._ended)
        {
            return;
        }

        this.WaitCount--;
        this._finishedEvent.WaitOne();
    }
    public void WaitFor(float seconds)
    {
        if (this._ended)
        {
            return;
        }

        this.WaitCount--;
        // For example, 2.5 gives a 2.5-second timeout; the wait result is ignored, so a timeout
        // just returns.
        ManualResetEventExtensions.WaitForSignal(this._finishedEvent, TimeSpan.FromSeconds(seconds));
    }
    internal async Task StartAsync()
    {
        _current = this;
        _isAsync = true;
        // A job signalled before it starts is finished without running ExecuteAsync.
        if (IsSignalled())
        {
            Finish();
        }
        else
        {
            try
            {
                await ExecuteAsync();
                this.Finish();
            }
            catch
            {
                // On failure the job is marked signalled; since _isAsync is true, SignalReady does
                // not call Finish, so it is called here.
                SignalReady();
                this.Finish();
                throw;
            }
        }
    }
    public void Dispose()
    {
        if (this._disposed)
        {
            return;
        }

        this._disposed = true;
        // A started job is waited on first, so Finish does not set events after they are closed.
        if (this._isAsync)
        {
            WaitCompleted();
        }
        this._stoppedEvent.Close();
        this._finishedEvent.Close();
        this._signalledEvent.Close();
    }
    /// <summary>
    /// Each overload wraps its argument in a DelegateJob; delegates without a result use NoResult,
    /// and an IEnumerator routine uses IEnumerator as its result type.
    /// </summary>
    public static BackgroundJob Create(Action<BackgroundJob> action)
    {
        return new DelegateJob<NoResult>(action);
    }
    public static BackgroundJob Create(Action action)
    {
        return new DelegateJob<NoResult>(action);
    }
    public static DelegateJob<T> Create<T>(Func<BackgroundJob, Task<T>> function)
    {
        return new DelegateJob<T>(function);
    }
    public static DelegateJob<T> Create<T>(Func<Task<T>> function)
    {
        return new DelegateJob<T>(function);
    }
    public static BackgroundJob Create(IEnumerator routine)
    {
        return new DelegateJob<IEnumerator>(routine);
    }
    public static DelegateJob<T> Create<T>(Type type, string methodName, object[] arguments)
    {
        return new DelegateJob<T>(type, methodName, arguments);
    }
    public static DelegateJob<T> Create<T>(object target, string methodName, object[] arguments)
    {
        return new DelegateJob<T>(target, methodName, arguments);
    }
}
