/// <summary>
/// The user's undo (InitializeAsync) and redo (ShutdownAsync), both asynchronous.
/// </summary>
internal interface IStartupService
{
    System.Threading.Tasks.Task InitializeAsync();
    System.Threading.Tasks.Task ShutdownAsync();
}
