/*
 * Serves as the base for a job queue drained by a worker. Schedule overloads wrap work in
 * BackgroundJob handles, call the abstract EnsureStarted, and enqueue the handles; the worker
 * pulls them with TakeItems or TakeChunks. A manual reset event is set whenever jobs become ready
 * and reset when a take empties the ready queue. Between BeginBatch and its matching EndBatch, new
 * jobs wait in a deferred queue and move to the ready queue together once the outermost batch
 * ends. Queue changes in this class happen under locker.
 */
using System;
using System.Linq;

internal abstract class WorkQueue : System.IDisposable
{
    /// <summary>
    /// Nesting depth of open batches; while it is above 0, new jobs go to deferredQueue.
    /// </summary>
    protected int busyDepth;
    public bool disposed;
    public WorkerState state;
    protected abstract void EnsureStarted();
    protected object locker = new object();
    protected System.Collections.Generic.Queue<BackgroundJob> readyQueue = new System.Collections.Generic.Queue<BackgroundJob>();
    protected System.Collections.Generic.Queue<BackgroundJob> deferredQueue = new System.Collections.Generic.Queue<BackgroundJob>();
    protected System.Threading.ManualResetEvent resetEvent = new System.Threading.ManualResetEvent(false);

    protected WorkQueue()
    {
    }

    public bool IsSignaled()
    {
        return ManualResetEventExtensions.WaitForSignal(resetEvent, 0);
    }

    public virtual int GetQueuedCount()
    {
        int count;
        lock (locker)
        {
            count = readyQueue.Count;
        }
        return count;
    }

    public void BeginBatch()
    {
        lock (locker)
        {
            busyDepth = busyDepth + 1;
        }
    }

    public void EndBatch()
    {
        lock (locker)
        {
            busyDepth = busyDepth - 1;
            // Only the EndBatch that brings the depth back to 0 flushes. Deferred jobs keep their
            // arrival order, then a sort by Rank applies if the worker is running or draining, and
            // the event is set once.
            if (busyDepth == 0 && deferredQueue.Count > 0)
            {
                do
                {
                    readyQueue.Enqueue(deferredQueue.Dequeue());
                } while (deferredQueue.Count > 0);
                if (state == WorkerState.Running || state == WorkerState.Draining)
                {
                    SortQueue();
                }
                Signal();
            }
        }
    }

    public DelegateJob<T> Schedule<T>(Func<System.Threading.Tasks.Task<T>> action)
    {
        EnsureStarted();
        DelegateJob<T> handle = new DelegateJob<T>(action);
        Enqueue(handle);
        return handle;
    }

    public AsyncDelegateStep Schedule(Func<System.Threading.Tasks.Task> action)
    {
        EnsureStarted();
        AsyncDelegateStep handle = new AsyncDelegateStep(action);
        Enqueue(handle);
        return handle;
    }

    public BackgroundJob Schedule(Action action)
    {
        EnsureStarted();
        BackgroundJob handle = BackgroundJob.Create(action);
        Enqueue(handle);
        return handle;
    }

    public BackgroundJob Schedule(BackgroundJob handle)
    {
        EnsureStarted();
        Enqueue(handle);
        return handle;
    }

    internal virtual void Enqueue(BackgroundJob handle)
    {
        lock (locker)
        {
            if (busyDepth > 0)
            {
                // During a batch the job is parked without signaling, because EndBatch signals
                // once for the whole batch.
                this.deferredQueue.Enqueue(handle);
                return;
            }
            else
            {
                readyQueue.Enqueue(handle);
                if (state == WorkerState.Running || state == WorkerState.Draining)
                {
                    SortQueue();
                }
            }
        }
        // The event is set outside the lock, after the job is already visible in readyQueue.
        Signal();
    }

    internal void EnqueueItems(System.Collections.Generic.IEnumerable<BackgroundJob> actions)
    {
        lock (locker)
        {
            if (busyDepth > 0)
            {
                foreach (BackgroundJob item in actions)
                {
                    deferredQueue.Enqueue(item);
                }
                return;
            }
            foreach (BackgroundJob item in actions)
            {
                readyQueue.Enqueue(item);
            }
            if (state == WorkerState.Running || state == WorkerState.Draining)
            {
                SortQueue();
            }
        }
        Signal();
    }

    internal virtual void Signal()
    {
        resetEvent.Set();
    }

    protected void SortQueue()
    {
        // Rebuilds the queue from a stable LINQ OrderBy, so lower Rank comes out first and jobs
        // with equal Rank keep their enqueue order.
        readyQueue = new System.Collections.Generic.Queue<BackgroundJob>(readyQueue.OrderBy(v => v.Rank));
    }

    internal System.Collections.Generic.IEnumerable<BackgroundJob> TakeChunks(int operationsInOneSlice)
    {
        if (operationsInOneSlice == 0)
        {
            operationsInOneSlice = 2;
        }
        // Example: 10 ready jobs with a slice of 0, which is treated as 2, take 5. With 1 ready
        // job the division gives 0, and TakeItems reads that as take everything.
        int num = GetQueuedCount() / operationsInOneSlice;
        return TakeItems(num);
    }

    internal System.Collections.Generic.IEnumerable<BackgroundJob> TakeItems(int maxOperationsCountInSlice)
    {
        System.Collections.Generic.Queue<BackgroundJob> queue = new System.Collections.Generic.Queue<BackgroundJob>();
        if (maxOperationsCountInSlice == 0)
        {
            maxOperationsCountInSlice = readyQueue.Count;
        }
        lock (locker)
        {
            for (int i = 0; i < maxOperationsCountInSlice && readyQueue.Count > 0; i++)
            {
                queue.Enqueue(readyQueue.Dequeue());
            }
            // GetQueuedCount takes locker again, which works because Monitor locks are reentrant.
            // Emptying the queue resets the event, so waiters block until the next Signal.
            if (this.GetQueuedCount() == 0)
            {
                resetEvent.Reset();
            }
        }
        return queue;
    }

    public virtual void Dispose()
    {
        while (true)
        {
            BackgroundJob handle;
            lock (locker)
            {
                if (readyQueue.Count == 0)
                {
                    break;
                }
                handle = readyQueue.Dequeue();
            }
            // Each job is disposed outside the lock, one dequeue at a time, so the lock is not
            // held during disposal.
            handle.Dispose();
        }
        resetEvent.Close();
        resetEvent = null;
    }
}
