using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Tasks made from other waits.
/// </summary>
internal static class TaskHelper
{
    /// <summary>
    /// A task that completes when the token is cancelled (never, for a token that can't be).
    /// </summary>
    public static Task WhenCancelled(CancellationToken cancellationToken)
    {
        var completion = new TaskCompletionSource<bool>();
        cancellationToken.Register(() => completion.TrySetResult(true));
        return completion.Task;
    }
}
