/*
 * Reads input mode, optional project item type and breakline status, activates or deactivates
 * input, and awaits a boolean confirmation.
 */
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;

internal interface IInputController
{
    InputMode GetInputMode();
    ProjectItemType? GetItemType();
    BreaklineStatus GetBreaklineStatus();
    IObservable<bool> IsActiveChanges();
    void Activate();
    Task<bool> ConfirmAsync();
    void Deactivate();
}
