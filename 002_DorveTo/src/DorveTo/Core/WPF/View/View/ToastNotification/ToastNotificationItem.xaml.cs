using System.Windows;
using System.Windows.Controls;

namespace DorveTo.Core.WPF.View.View.ToastNotification
{
    /// <summary>
    /// Interaction logic for ToastNotificationItemView.xaml
    /// </summary>
    public partial class ToastNotificationItemView : UserControl
    {
        #region Properties and fields

        /// <summary>
        /// One-way by default; the default is an empty string, so the message text is never null
        /// unless set explicitly.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(nameof(Message), typeof(string), typeof(ToastNotificationItemView),
            new FrameworkPropertyMetadata(string.Empty, OnMessageChanged) { BindsTwoWayByDefault = false });

        /// <summary>
        /// The message text shown in this toast, normally set through a binding.
        /// </summary>
        public string Message { get => (string)GetValue(MessageProperty); set => SetValue(MessageProperty, value); }

        #endregion

        public ToastNotificationItemView()
        {
            InitializeComponent();
        }

        #region Methods

        /// <summary>
        /// Required by the metadata registration; a message change needs no extra work here.
        /// </summary>
        private static void OnMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion
    }
}
