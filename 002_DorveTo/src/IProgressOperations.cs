/// <summary>
/// Extends IAsyncCommands3 with an asynchronous session begin, which takes a name and description,
/// and a session end.
/// </summary>
internal interface IProgressOperations : IAsyncCommands3
{
    System.Threading.Tasks.Task BeginSessionAsync(
        string name,
        string description);
    System.Threading.Tasks.Task EndSessionAsync();
}
