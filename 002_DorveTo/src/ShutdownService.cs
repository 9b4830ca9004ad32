internal sealed class ShutdownService : IAsyncCheck
{
    private readonly ITaskRunner taskRunner;

    public ShutdownService(ITaskRunner a)
    {
        taskRunner = a;
    }

    async global::System.Threading.Tasks.Task<bool> IAsyncCheck.CheckAsync()
    {
        return await taskRunner.ExecuteWithResultAsync();
    }

    void IAsyncCheck.Begin()
    {
        Shutdown();
    }

    void IAsyncCheck.End()
    {
        CursorLocator.BroadcastShowMe();
    }

    private static void Shutdown()
    {
        global::System.Windows.Application.Current.Shutdown(0);
    }
}
