/*
 * Attached property that, when true on a TextBox, selects all its text when it gains focus and
 * makes a click on an unfocused box only focus it, so that the click does not move the caret and
 * undo the selection. While the box is loaded, it also hooks the main window's Deactivated event.
 * On deactivation, keyboard focus inside the box is handed to the nearest focusable ancestor in
 * its focus scope. The per-box Deactivated delegate is kept in a private attached property so that
 * the same instance can later be removed.
 */
namespace DorveTo.Core.WPF.Common.Behavior
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class TextBoxBehavior
    {
        public static readonly DependencyProperty SelectAllTextOnFocusProperty =
            DependencyProperty.RegisterAttached(
                "SelectAllTextOnFocus",
                typeof(bool),
                typeof(TextBoxBehavior),
                new UIPropertyMetadata(false, OnSelectAllTextOnFocusChanged));

        private static readonly DependencyProperty DeactivatedHandlerProperty =
            DependencyProperty.RegisterAttached(
                "DeactivatedHandler",
                typeof(EventHandler),
                typeof(TextBoxBehavior),
                new PropertyMetadata(null));

        public static bool GetSelectAllTextOnFocus(TextBox textBox)
        {
            return (bool)textBox.GetValue(SelectAllTextOnFocusProperty);
        }

        public static void SetSelectAllTextOnFocus(TextBox textBox, bool value)
        {
            textBox.SetValue(SelectAllTextOnFocusProperty, value);
        }

        private static void OnSelectAllTextOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var textBox = d as TextBox;

            if (textBox == null || args.NewValue is bool == false)
            {
                return;
            }

            if ((bool)args.NewValue)
            {

                textBox.GotFocus += SelectAll;

                textBox.PreviewMouseDown += IgnoreMouseButton;

                // Register for MainWindow.Deactivated
                textBox.Loaded += AttachDeactivated;
                textBox.Unloaded += DetachDeactivated;
                // Called directly because the box may already be loaded when the property is set,
                // in which case Loaded would not fire for it.
                AttachDeactivated(textBox, null);
            }
            else
            {
                textBox.GotFocus -= SelectAll;

                textBox.PreviewMouseDown -= IgnoreMouseButton;

                textBox.Loaded -= AttachDeactivated;
                textBox.Unloaded -= DetachDeactivated;
                DetachDeactivated(textBox, null);
            }
        }

        private static void AttachDeactivated(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            var handler = (EventHandler)textBox.GetValue(DeactivatedHandlerProperty);
            if (handler == null)
            {
                handler = (s, a) => SeizeKeyboardFocus(textBox);
                textBox.SetValue(DeactivatedHandlerProperty, handler);
            }

            // Removing before adding keeps a single subscription when Loaded fires several times;
            // the lambda captures this TextBox.
            Application.Current.MainWindow.Deactivated -= handler;
            Application.Current.MainWindow.Deactivated += handler;
        }

        private static void DetachDeactivated(object sender, RoutedEventArgs e)
        {
            var handler = (EventHandler)((TextBox)sender).GetValue(DeactivatedHandlerProperty);
            if (handler != null)
            {
                Application.Current.MainWindow.Deactivated -= handler;
            }
        }

        private static void SelectAll(object sender, RoutedEventArgs e)
        {
            // Uses OriginalSource, so focus that bubbles up from an element that is not a TextBox
            // selects nothing.
            var textBox = e.OriginalSource as TextBox;

            if (textBox == null)
            {
                return;
            }

            textBox.SelectAll();
        }

        private static void IgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as TextBox;

            // Clicks on a box that already holds keyboard focus pass through normally, so the user
            // can still place the caret.
            if (textBox == null || textBox.IsKeyboardFocusWithin)
            {
                return;
            }

            e.Handled = true;

            textBox.Focus();
        }

        private static void SeizeKeyboardFocus(TextBox textBox)
        {
            // If the TextBox have the keyboard focus, then makes
            // its parent scope the focused scope & sets itself as
            // the focused element of this scope.
            // But issue is here:
            // http://stackoverflow.com/q/5422411
            if (textBox.IsKeyboardFocusWithin)
            {
                var parent = (FrameworkElement)textBox.Parent;
                // Climbs the logical Parent chain to the first focusable FrameworkElement, or to
                // null if none is found.
                while (parent != null && parent != null && !parent.Focusable)
                {
                    parent = (FrameworkElement)parent.Parent;
                }

                FocusManager.SetFocusedElement(
                FocusManager.GetFocusScope(textBox),
                parent);
            }
        }
    }
}
