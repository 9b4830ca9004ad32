/// <summary>
/// Startup and shutdown for the application, both asynchronous.
/// </summary>
internal interface IStartupService
{
    System.Threading.Tasks.Task InitializeAsync();
    System.Threading.Tasks.Task ShutdownAsync();
}
