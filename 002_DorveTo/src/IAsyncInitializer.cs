/// <summary>
/// Single awaitable initialization step that takes no arguments and signals only completion.
/// </summary>
interface IAsyncInitializer {
    System.Threading.Tasks.Task InitializeAsync();
}
