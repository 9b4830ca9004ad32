/*
 * Asynchronously shows a toast of the given ToastNotificationType with the message text.
 */
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ToastNotification;

interface IToastPresenter
{
    Task ShowToastAsync(ToastNotificationType type, string message);
}
