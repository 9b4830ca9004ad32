using System.Windows;
using System.Windows.Input;

namespace DorveTo.Core.WPF.Common.AttachedProperty
{
    /// <summary>
    /// One-way focus setter: setting true focuses the element, but nothing writes false back when
    /// focus leaves.
    /// </summary>
    public static class FocusExtension0
    {
        #region Public Fields

        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusExtension0),
                new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        #endregion Public Fields

        #region Public Methods

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        #endregion Public Methods

        #region Private Methods

        private static void OnIsFocusedPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var elem = (UIElement) depObj;

            // Setting false does nothing; the value has to go false and back to true to focus
            // again.
            if ((bool) e.NewValue)
            {
                elem.Focus();

                // Exact type checks, as in FocusBehavior.
                if (elem.GetType() == typeof(Fluent.TextBox))
                    ((Fluent.TextBox) elem).SelectAll();
                else if (elem.GetType() == typeof(System.Windows.Controls.TextBox))
                    ((System.Windows.Controls.TextBox) elem).SelectAll();
                Keyboard.Focus(elem);
            }
        }
        #endregion Private Methods

    }
}
