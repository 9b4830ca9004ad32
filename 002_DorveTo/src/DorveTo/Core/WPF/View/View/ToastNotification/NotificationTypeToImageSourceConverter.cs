using System;
using System.Globalization;
using System.Windows.Data;
using DorveTo.Core.Common.Domain.ToastNotification;

namespace DorveTo.Core.WPF.View.View.ToastNotification
{
    public partial class NotificationTypeToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Returns a relative image path string; the binding target converts it to an image source.
        /// Unknown enum values also fall back to the error icon.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a ToastNotificationType, including null, is shown with the
            // failure icon.
            var type = ToastNotificationType.Failure;
            if (value is ToastNotificationType)
            {
                var phase = (ToastNotificationType)value;
                type = phase;
            }

            switch (type)
            {
                case ToastNotificationType.Success:
                    return "Resource/ToastNotification/ToastSuccess.png";

                case ToastNotificationType.Failure:
                    return "Resource/ToastNotification/ToastError.png";

                case ToastNotificationType.Info:
                    return "Resource/ToastNotification/ToastInfo.png";

                default:
                    return "Resource/ToastNotification/ToastError.png";
            }
        }

        /// <summary>One-way only; binding back throws.</summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
