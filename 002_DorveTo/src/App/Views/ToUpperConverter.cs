/*
 * Displays a bound string in upper case, one-way. Non-string and null values show as empty text.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
    public sealed class ToUpperConverter : IValueConverter
    {
        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            string str = value as string;
            // ToUpper with no arguments uses the current culture, so some letters, such as "i",
            // can map differently under certain cultures.
            return str != null ? (object)str.ToUpper() : (object)string.Empty;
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
