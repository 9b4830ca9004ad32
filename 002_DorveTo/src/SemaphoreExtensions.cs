/*
 * Lets a SemaphoreSlim slot be held by a using block: each overload waits for one slot,
 * synchronously or asynchronously, and returns an object whose Dispose calls Release.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal static class SemaphoreExtensions
{
    private static async Task<IDisposable> AcquireAsync(SemaphoreSlim semaphore, CancellationToken cancellationToken)
    {
        // A cancelled wait throws before any disposable exists, so nothing is released;
        // ConfigureAwait(false) avoids resuming on the caller's context.
        await semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
        return ActionDisposable.Create(() => semaphore.Release());
    }

    public static AwaitableTask<IDisposable> WaitAsyncLock(this SemaphoreSlim semaphore, CancellationToken cancellationToken)
    {
        return new AwaitableTask<IDisposable>(AcquireAsync(semaphore, cancellationToken));
    }

    public static AwaitableTask<IDisposable> WaitAsyncLock(this SemaphoreSlim semaphore)
    {
        return WaitAsyncLock(semaphore, CancellationToken.None);
    }

    public static IDisposable WaitLock(this SemaphoreSlim semaphore, CancellationToken cancellationToken)
    {
        semaphore.Wait(cancellationToken);
        return ActionDisposable.Create(() => semaphore.Release());
    }

    public static IDisposable WaitLock(this SemaphoreSlim semaphore)
    {
        return WaitLock(semaphore, CancellationToken.None);
    }
}
