internal sealed class ShutdownService : IAsyncCheck
{
    private readonly ITaskRunner taskRunner;

    public ShutdownService(ITaskRunner a)
    {
        taskRunner = a;
    }

    async global::System.Threading.Tasks.Task<bool> IAsyncCheck.CheckAsync()
    {
        return await taskRunner.__n61a9a8500e096b42cdc097d8();
    }

    void IAsyncCheck.Begin()
    {
        Shutdown();
    }

    void IAsyncCheck.End()
    {
        CursorLocator.uuy();
    }

    private static void Shutdown()
    {
        global::System.Windows.Application.Current.Shutdown(0);
    }
}
