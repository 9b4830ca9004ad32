/// <summary>
/// Declares thirteen parameterless asynchronous commands, each returning a plain Task with no
/// result, covering start, stop, pause, resume, refresh, load, save, reset, open, read points,
/// export, import and close.
/// </summary>
internal interface IAsyncCommands2 {
    System.Threading.Tasks.Task StartAsync();
    System.Threading.Tasks.Task StopAsync();
    System.Threading.Tasks.Task PauseAsync();
    System.Threading.Tasks.Task ResumeAsync();
    System.Threading.Tasks.Task RefreshAsync();
    System.Threading.Tasks.Task LoadAsync();
    System.Threading.Tasks.Task SaveAsync();
    System.Threading.Tasks.Task ResetAsync();
    System.Threading.Tasks.Task OpenAsync();
    System.Threading.Tasks.Task ReadPointsAsync();
    System.Threading.Tasks.Task ExportAsync();
    System.Threading.Tasks.Task ImportAsync();
    System.Threading.Tasks.Task CloseAsync();
}
