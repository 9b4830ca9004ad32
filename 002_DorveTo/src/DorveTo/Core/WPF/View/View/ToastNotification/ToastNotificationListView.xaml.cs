using System.Windows;
using System.Windows.Controls;
using DorveTo.Core.WPF.ViewModel;

namespace DorveTo.Core.WPF.View.View.ToastNotification
{
    /// <summary>
    /// Interaction logic for ToastNotificationListView.xaml
    /// </summary>
    public partial class ToastNotificationListView : UserControl
    {
        #region Constructors

        public ToastNotificationListView()
        {
            InitializeComponent();
        }

        #endregion
        #region Dependency properties

        /// <summary>
        /// Setting the same instance twice raises no change, so a repeated notification object is
        /// not added again.
        /// </summary>
        public static readonly DependencyProperty NotificationProperty = DependencyProperty.Register(
            nameof(Notification), typeof(ToastNotificationDataModel), typeof(ToastNotificationListView), new PropertyMetadata(null, NotificationPropertyChanged));

        public ToastNotificationDataModel Notification { get => (ToastNotificationDataModel)GetValue(NotificationProperty); set => SetValue(NotificationProperty, value); }

        #endregion

        /// <summary>
        /// Each new Notification value is appended as a toast, and the oldest are dropped so at
        /// most three stay visible. A null value adds nothing.
        /// </summary>
        private static void NotificationPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if ((source is ToastNotificationListView notificationList) &&
                (notificationList.Notification != null))
            {
                var notificationItemList = notificationList.NotificationItemsControl.Items;

                notificationItemList.Add(notificationList.Notification);
                // Removing from index 0 drops the oldest first; with four items, one removal
                // leaves the three newest.
                while (notificationItemList.Count > 3)
                {
                    notificationItemList.RemoveAt(0);
                }
            }
        }
    }
}
