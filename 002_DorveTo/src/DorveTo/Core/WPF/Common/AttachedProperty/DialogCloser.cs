using System.Windows;

namespace DorveTo.Core.WPF.Common.AttachedProperty
{
    public static class DialogCloser
    {
        #region Public Fields

        /// <summary>
        /// Binding a view model value here sets the window's DialogResult, so dialogs close without
        /// code-behind.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
                "DialogResult",
                typeof(bool?),
                typeof(DialogCloser),
                new PropertyMetadata(DialogResultChanged)
            );

        #endregion Public Fields

        #region Private Methods

        /// <summary>
        /// Only a Window reacts; on other elements the value is stored and ignored.
        /// </summary>
        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window != null)
                window.DialogResult = e.NewValue as bool?;
        }

        #endregion Private Methods

        #region Public Methods

        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }

        #endregion Public Methods
    }
}
