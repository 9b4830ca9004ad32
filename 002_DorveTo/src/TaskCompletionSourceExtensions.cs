/*
 * Helpers for TaskCompletionSource. One copies a finished task's outcome into a source; the other
 * builds a source whose continuations run asynchronously instead of inline on the completing
 * thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal static class TaskCompletionSourceExtensions {
    public static bool TrySetResultOrCancel<TResult>(this TaskCompletionSource<TResult> completionSource, Task task, Func<TResult> resultFactory) {
        if (completionSource == null) {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973200794));
        }
        if (task == null) {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973200787));
        }
        if (resultFactory == null) {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973200784));
        }
        // A fault passes on all the inner exceptions, not the wrapping AggregateException.
        if (task.IsFaulted) {
            return completionSource.TrySetException(task.Exception.InnerExceptions);
        }
        if (task.IsCanceled) {
            try {
                // The cancelled task is waited on to get its OperationCanceledException. If that
                // exception's token was signalled, the source is cancelled with that token;
                // otherwise it is cancelled without one.
                TaskExtensions3.GetResultSync(task);
            } catch (OperationCanceledException ex) {
                CancellationToken token = ex.CancellationToken;
                return token.IsCancellationRequested
                    ? completionSource.TrySetCanceled(token)
                    : completionSource.TrySetCanceled();
            }
        }
        // resultFactory is called only when this line is reached. Every Try call returns false if
        // the source was already completed.
        return completionSource.TrySetResult(resultFactory());
    }

    public static TaskCompletionSource<TResult> CreateTaskCompletionSource<TResult>() {
        return new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}
