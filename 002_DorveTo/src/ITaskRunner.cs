/// <summary>
/// Runs asynchronously, either without a result or yielding a boolean.
/// </summary>
internal interface ITaskRunner {
    System.Threading.Tasks.Task ExecuteAsync();
    System.Threading.Tasks.Task<bool> ExecuteWithResultAsync();
}
