using System.IO;
using System.Threading;
using System.Threading.Tasks;

internal static class TaskExtensions2 {
    public static readonly Task<bool> FalseTask = Task.FromResult(false);
    public static readonly Task<bool> TrueTask  = Task.FromResult(true);
    /// <summary>
    /// A task that has already completed.
    /// </summary>
    internal static readonly Task CompletedTask = Task.Delay(0);

    internal static Task<bool> ToTask(this bool value) {
        return value ? TrueTask : FalseTask;
    }

    /// <summary>
    /// Returns null, not a completed task, when no cancellation has been requested.
    /// </summary>
    public static Task ToCancelledTaskIfRequested(this CancellationToken cancellationToken) {
        if (!cancellationToken.IsCancellationRequested)
            return null;
        return CreateCancelledTask(cancellationToken);
    }

    /// <summary>
    /// This creates an unstarted task that is cancelled only because of the token; awaiting it
    /// before cancellation would never finish.
    /// </summary>
    public static Task CreateCancelledTask(this CancellationToken cancellationToken) {
        return new Task(() => { }, cancellationToken);
    }

    public static Task<T> CreateCancelledTask<T>(this CancellationToken cancellationToken) {
        return new Task<T>(() => default(T), cancellationToken);
    }

    public static Task WriteCharAsync(this TextWriter writer, char value, CancellationToken cancellationToken) {
        if (!cancellationToken.IsCancellationRequested)
            return writer.WriteAsync(value);
        return CreateCancelledTask(cancellationToken);
    }

    public static Task WriteStringAsync(this TextWriter writer, string value, CancellationToken cancellationToken) {
        if (!cancellationToken.IsCancellationRequested)
            return writer.WriteAsync(value);
        return CreateCancelledTask(cancellationToken);
    }

    public static Task WriteBufferAsync(this TextWriter writer, char[] buffer, int index, int count, CancellationToken cancellationToken) {
        if (!cancellationToken.IsCancellationRequested)
            return writer.WriteAsync(buffer, index, count);
        return CreateCancelledTask(cancellationToken);
    }

    /// <summary>
    /// Faulted and cancelled tasks both count as unsuccessful.
    /// </summary>
    public static bool IsSuccessful(this Task task) {
        return task.Status == TaskStatus.RanToCompletion;
    }
}
