/*
 * Maps a bound bool to Visibility for one-way bindings. True shows the element; false, null or any
 * non-bool value collapses it, so it takes no layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
    public sealed class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            // Starting at false sends a null or wrongly typed value to Collapsed instead of
            // failing on the cast.
            bool flag = false;
            if (value is bool)
                flag = (bool)value;
            return flag ? (object)Visibility.Visible : (object)Visibility.Collapsed;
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
