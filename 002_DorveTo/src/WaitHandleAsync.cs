using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Awaits a wait handle without blocking a thread: the task completes when the handle is signalled.
/// </summary>
internal static class WaitHandleAsync
{
    public static Task WaitAsync(WaitHandle handle)
    {
        var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Registered once: the pool drops the wait after the handle is signalled.
        ThreadPool.RegisterWaitForSingleObject(handle, (state, timedOut) => completion.TrySetResult(true), null, Timeout.Infinite, true);
        return completion.Task;
    }
}
