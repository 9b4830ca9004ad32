using System;
using System.Windows.Input;

/// <summary>
/// Binds the main window's Ctrl shortcuts to the commands and actions they run.
/// </summary>
internal interface ICommandBinder
{
    void BindRefreshAction(Action action);

    void BindOpenCommand(ICommand command);

    void BindSaveCommand(ICommand command);

    void BindDeleteCommand(ICommand command);

    void BindCutCommand(ICommand command);

    void BindCopyCommand(ICommand command);

    void BindPasteCommand(ICommand command);

    void BindUndoCommand(ICommand command);
}
