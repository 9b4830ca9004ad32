using System;
using System.Threading;
using System.Reactive.Disposables;

/// <summary>
/// Counts the suspensions of loading; loading is suspended while any of them is not disposed.
/// </summary>
internal sealed class LoadSuspender : ILoadSuspender
{
    private int _suspensions;

    IDisposable ILoadSuspender.Suspend()
    {
        Interlocked.Increment(ref _suspensions);

        return Disposable.Create(() => Interlocked.Decrement(ref _suspensions));
    }

    bool ILoadSuspender.IsSuspended() => Volatile.Read(ref _suspensions) > 0;
}
