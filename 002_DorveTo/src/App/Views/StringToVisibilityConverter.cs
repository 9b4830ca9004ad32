using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
    /// <summary>
    /// Shows an element only when its bound value is a string with at least one non-whitespace
    /// character. Null, "", "   " and any non-string value collapse it.
    /// </summary>
    public sealed class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            // Starting at true makes any non-string value count as blank.
            bool flag = true;
            string str = value as string;
            if (str != null)
                flag = string.IsNullOrWhiteSpace(str);
            return !flag ? (object)Visibility.Visible : (object)Visibility.Collapsed;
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
