/*
 * Implements the dialog service with popup message boxes, where each interface method picks a
 * button set and icon for PopupMessageBox.Show. Every method carries PostSharp's [Dispatched]
 * aspect so it runs on the dispatcher thread. Results come back as already completed tasks, and
 * the Yes/No confirmations turn the popup result into a bool.
 */
using System.Threading.Tasks;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.MessageBox;
using DorveTo.Core.WPF.View.View.Popup;

/// <summary>
/// The members are explicit interface implementations, so callers reach them only through
/// IDialogService.
/// </summary>
internal sealed class MessageBoxService : IDialogService
{
    [Dispatched]
    Task IDialogService.ShowInfo(string message, string title)
    {   //OK
        PopupMessageBox.Show(message, title, PopupMessageBoxButton.Ok, PopupMessageBoxImage.Information);
        // An Ok-only box has nothing to report back, so an already completed task is returned.
        return Task.CompletedTask;
    }

    [Dispatched]
    Task<bool> IDialogService.ConfirmAction(string question, string title)
    {   //YES
        MessageBoxResult result = PopupMessageBox.Show(question, title, PopupMessageBoxButton.YesNo, PopupMessageBoxImage.Information);
        // Any result other than Yes, such as No, maps to false.
        return Task.FromResult(result == MessageBoxResult.Yes);
    }

    [Dispatched]
    Task<bool> IDialogService.ConfirmDelete(string warning, string title)
    {
        MessageBoxResult result = PopupMessageBox.Show(warning, title, PopupMessageBoxButton.YesNo, PopupMessageBoxImage.Warning);
        return Task.FromResult(result == MessageBoxResult.Yes);
    }

    [Dispatched]
    Task IDialogService.ShowError(string text, string title)
    {
        PopupMessageBox.Show(text, title, PopupMessageBoxButton.Ok, PopupMessageBoxImage.Warning);
        return Task.CompletedTask;
    }

    [Dispatched]
    Task<bool> IDialogService.ConfirmOverwrite(string warning, string title)
    {
        MessageBoxResult result = PopupMessageBox.Show(warning, title, PopupMessageBoxButton.YesNo, PopupMessageBoxImage.Warning);
        return Task.FromResult(result == MessageBoxResult.Yes);
    }

    [Dispatched]
    Task<MessageBoxResult> IDialogService.ShowMessage(string warningMessage, string messageTitle)
    {
        // Unlike the Yes/No confirmations, this returns the raw three-way result so callers can
        // tell No from Cancel.
        var result = PopupMessageBox.Show(warningMessage, messageTitle, PopupMessageBoxButton.YesNoCancel, PopupMessageBoxImage.Warning);
        return Task.FromResult(result);
    }

    [Dispatched]
    Task IDialogService.ShowWarning(string text, string title)
    {
        PopupMessageBox.Show(text, title, PopupMessageBoxButton.Ok, PopupMessageBoxImage.Error);
        return Task.CompletedTask;
    }
}
