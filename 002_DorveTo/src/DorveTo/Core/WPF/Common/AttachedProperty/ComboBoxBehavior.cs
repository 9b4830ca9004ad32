using System.Windows;

namespace DorveTo.Core.WPF.Common.AttachedProperty
{
    public static class ComboBoxBehavior
    {
        #region Public Fields

        /// <summary>
        /// Text a combo box can show while its selection is null; empty by default.
        /// </summary>
        public static readonly DependencyProperty ComboBoxNullDisplayTextProperty =
            DependencyProperty.RegisterAttached(
                "ComboBoxNullDisplayText",
                typeof(string),
                typeof(ComboBoxBehavior),
                new PropertyMetadata(string.Empty)
            );

        #endregion Public Fields

        #region Public Methods

        public static string GetComboBoxNullDisplayText(DependencyObject element)
        {
            return (string) element.GetValue(ComboBoxNullDisplayTextProperty);
        }

        public static void SetComboBoxNullDisplayText(DependencyObject target, string value)
        {
            target.SetValue(ComboBoxNullDisplayTextProperty, value);
        }

        #endregion Public Methods

    }
}
