/*
 * Shows an element whenever its bound value is non-null and collapses it for null. The content is
 * never checked, so an empty string still counts as visible. One-way only.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
    public sealed class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            return value != null ? (object)Visibility.Visible : (object)Visibility.Collapsed;
        }

        public object ConvertBack(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
