/*
 * Implements the input-mode feature service by handing each call to a collaborator: mode changes
 * come from the project mode provider, and set requests are answered by the input-mode guard.
 */
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;

internal sealed class InputModeAdapter : InputModeFeatureService
{
    private readonly IInputModeGuard _inputModeGuard;

    private readonly IProjectModeProvider _projectModeProvider;

    public InputModeAdapter(
        IInputModeGuard inputModeGuard,
        IProjectModeProvider projectModeProvider)
    {
        _inputModeGuard = inputModeGuard;
        _projectModeProvider = projectModeProvider;
    }

    IObservable<InputMode> InputModeFeatureService.ObserveInputMode()
    {
        return _projectModeProvider.InputModeChanges();
    }

    Task<bool> InputModeFeatureService.SetInputModeAsync(InputMode inputMode)
    {
        return SetInputModeCoreAsync(inputMode);
    }

    /// <summary>
    /// Returns the guard's CanEnterMode task as it is; this method makes no other call and changes
    /// no state itself.
    /// </summary>
    private Task<bool> SetInputModeCoreAsync(InputMode inputMode)
    {
        return _inputModeGuard.CanEnterMode(inputMode);
    }
}
