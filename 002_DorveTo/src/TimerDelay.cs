using System.Threading;
using System.Threading.Tasks;

internal sealed class TimerDelay
{
    /// <summary>
    /// Completes the returned task once, after the given number of milliseconds, then disposes the
    /// timer.
    /// </summary>
    public static Task CreateDelay(int milliseconds)
    {
        TaskCompletionSource<object> completion = new TaskCompletionSource<object>();
        Timer timer = null;
        timer = new Timer(_ =>
        {
            completion.SetResult(null);
            timer.Dispose();
        });
        // The timer is started only after the variable is assigned, so the callback can dispose
        // it. A period of -1 makes it fire once.
        timer.Change(milliseconds, -1);
        return completion.Task;
    }
}
