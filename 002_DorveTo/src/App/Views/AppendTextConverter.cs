/*
 * Turns a bound string into that string followed by a fixed suffix from StringResolver, for
 * one-way bindings. Any value that is not a string, null included, shows as empty text.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
    public sealed class AppendTextConverter : IValueConverter
    {
        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            return value is string str ? (object)(str + StringResolver.ResolveString(-1973304012)) : (object)string.Empty;
        }

        public object ConvertBack(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            // Two-way bindings fail here, so bind with OneWay.
            throw new NotSupportedException();
        }
    }
}
