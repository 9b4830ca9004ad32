using System.Threading.Tasks;

/// <summary>
/// The product update that the activation view offers: whether a newer version is there, and
/// starting the update (the updater asks the user first).
/// </summary>
internal sealed class AsyncOperation : IAsyncOperation
{
    private readonly IRetryRunner updater;

    public AsyncOperation(IRetryRunner updater)
    {
        this.updater = updater;
    }

    Task<bool> IAsyncOperation.TryCompleteAsync() => updater.TryAcquire();

    Task IAsyncOperation.StartAsync() => updater.RunWithRetry(startUpdater => Task.FromResult(startUpdater()));
}
