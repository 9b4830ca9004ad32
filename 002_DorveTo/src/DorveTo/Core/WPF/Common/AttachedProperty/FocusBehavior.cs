using System;
using System.Windows;
using System.Windows.Input;
using TextBox = Fluent.TextBox;

namespace DorveTo.Core.WPF.Common.AttachedProperty
{
    public static class FocusBehavior
    {
        #region Public Fields

        /// <summary>
        /// Nullable and two-way by default, so the focus handlers below write the real focus state
        /// back to the bound source.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool?), typeof(FocusBehavior),
                new FrameworkPropertyMetadata(IsFocusedChanged)
                {
                    BindsTwoWayByDefault = true
                });

        #endregion Public Fields

        #region Public Methods

        public static bool? GetIsFocused(DependencyObject element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (bool?) element.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject element, bool? value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(IsFocusedProperty, value);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The first change from null hooks GotFocus and LostFocus once; later changes keep the
        /// existing hooks, so the handlers stay attached for the element's lifetime.
        /// </summary>
        private static void IsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement) d;
            if (e.OldValue == null)
            {
                element.GotFocus += OnGotFocus;
                element.LostFocus += onLostFocus;
            }

            // Focus cannot move to a hidden element, so the request waits for IsVisibleChanged.
            if (!element.IsVisible)
                element.IsVisibleChanged += IsVisibleChanged;

            // A null new value throws here, so the property should only be set to true or false
            // after the first value.
            if ((bool) e.NewValue)
            {
                element.Focus();
                // Exact type checks: subclasses of either TextBox do not get their text selected.
                if (element.GetType() == typeof(TextBox))
                    ((TextBox) element).SelectAll();
                else if (element.GetType() == typeof(System.Windows.Controls.TextBox))
                    ((System.Windows.Controls.TextBox) element).SelectAll();
                // Sets keyboard focus as well as logical focus from Focus above.
                Keyboard.Focus(element);
            }
        }

        private static void IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement) sender;
            // The handler unhooks itself only after a successful focus, so hiding and showing
            // again before that retries.
            if (element.IsVisible && (bool) ((FrameworkElement) sender).GetValue(IsFocusedProperty))
            {
                element.IsVisibleChanged -= IsVisibleChanged;
                element.Focus();
            }
        }

        private static void OnGotFocus(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement) sender).SetValue(IsFocusedProperty, true);
        }

        private static void onLostFocus(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement) sender).SetValue(IsFocusedProperty, false);
        }

        #endregion Private Methods

    }
}
