using System.Threading.Tasks;

/// <summary>
/// The user's undo and redo: forwards them to the change list; each returned task is already
/// complete.
/// </summary>
internal sealed class AsyncInterceptor : IStartupService
{
    private readonly IObservableList list;

    public AsyncInterceptor(IObservableList list)
    {
        this.list = list;
    }

    Task IStartupService.InitializeAsync()
    {
        this.list.Undo();
        return Task.CompletedTask;
    }

    Task IStartupService.ShutdownAsync()
    {
        this.list.Redo();
        return Task.CompletedTask;
    }
}
