using System.Threading.Tasks;

/// <summary>
/// Forwards lifecycle calls to the list; each returned task is already complete.
/// </summary>
internal sealed class AsyncInterceptor : IAsyncLifecycle
{
    private readonly IObservableList list;

    public AsyncInterceptor(IObservableList list)
    {
        this.list = list;
    }

    Task IAsyncLifecycle.InitializeAsync()
    {
        this.list.InitializeAsync();
        return Task.CompletedTask;
    }

    Task IAsyncLifecycle.ShutdownAsync()
    {
        this.list.ShutdownAsync();
        return Task.CompletedTask;
    }
}
