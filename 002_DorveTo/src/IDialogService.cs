/*
 * Shows asynchronous dialogs, each taking a title and a message. Info, warning and error notices
 * return a plain Task. ConfirmAction, ConfirmDelete and ConfirmOverwrite return a bool, and
 * ShowMessage returns a full MessageBoxResult.
 */
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MessageBox;

internal interface IDialogService
{
    Task ShowInfo(string title, string message);
    Task<bool> ConfirmAction(string title, string message);
    Task<bool> ConfirmDelete(string title, string message);
    Task ShowError(string title, string message);
    Task<bool> ConfirmOverwrite(string title, string message);
    Task<MessageBoxResult> ShowMessage(string title, string message);
    Task ShowWarning(string title, string message);
}
