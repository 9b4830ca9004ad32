/// <summary>
/// Streams the InputMode and sets a new one asynchronously, returning a bool from the attempt.
/// </summary>
internal interface InputModeFeatureService
{
    System.IObservable<DorveTo.Core.Common.Domain.Input.InputMode> ObserveInputMode();
    System.Threading.Tasks.Task<bool> SetInputModeAsync(
        DorveTo.Core.Common.Domain.Input.InputMode mode);
}
