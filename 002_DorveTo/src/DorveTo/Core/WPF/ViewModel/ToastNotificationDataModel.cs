using DorveTo.Core.Common.Domain;
using DorveTo.Core.Common.Domain.ToastNotification;
namespace DorveTo.Core.WPF.ViewModel
{
    /// <summary>
    /// Immutable once built: type and message are fixed by the constructor, so a notification never
    /// changes after it is shown.
    /// </summary>
    public class ToastNotificationDataModel
    {
        private readonly ToastNotificationType _notificationType;
        private readonly string _message;

        /// <summary>
        /// The message is stored as given, with no check for null or empty text.
        /// </summary>
        public ToastNotificationDataModel(ToastNotificationType notificationType, string message)
        {
            _notificationType = notificationType;
            _message = message;
        }

        public ToastNotificationType NotificationType
        {
            get { return _notificationType; }
        }

        public string Message
        {
            get { return _message; }
        }
    }
}
