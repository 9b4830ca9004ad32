using System;
using System.Threading.Tasks;

/// <summary>
/// Runs the scheduled work one job at a time, in the order it was scheduled, off the calling
/// thread. DrainAsync waits for everything scheduled so far; after Dispose nothing more is taken.
/// </summary>
internal sealed class QueuedWorkDispatcher : IDisposable
{
    private readonly object _syncRoot = new object();
    private Task _tail = Task.CompletedTask;
    private bool _disposed;

    public BackgroundJob Schedule(Action action) => Enqueue(new AsyncDelegateStep(action));

    public AsyncDelegateStep Schedule(Func<Task> action) => Enqueue(new AsyncDelegateStep(action));

    public Task DrainAsync()
    {
        lock (_syncRoot)
        {
            return _tail;
        }
    }

    public void Dispose()
    {
        lock (_syncRoot)
        {
            _disposed = true;
        }
    }

    private T Enqueue<T>(T job) where T : BackgroundJob
    {
        lock (_syncRoot)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(QueuedWorkDispatcher));
            }

            // A failed job does not stop the ones after it; its caller sees the failure.
            _tail = _tail.ContinueWith(_ => job.StartAsync(), TaskScheduler.Default).Unwrap()
                .ContinueWith(_ => { }, TaskScheduler.Default);
        }

        return job;
    }
}
