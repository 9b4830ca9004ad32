/*
 * Shows an element only when the name of a bound enum value matches the converter parameter as
 * text, ignoring case. Non-enum values and a missing parameter collapse it. For example, value
 * Mode.Edit with parameter "edit" gives Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
    public sealed class EnumToVisibilityConverter : IValueConverter
    {
        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            if (!(value is Enum))
                return (object)Visibility.Collapsed;
            return parameter == null ? (object)Visibility.Collapsed : (value.ToString().Equals(parameter.ToString(), StringComparison.InvariantCultureIgnoreCase) ? (object)Visibility.Visible : (object)Visibility.Collapsed);
        }

        public object ConvertBack(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            // Write-back returns null instead of throwing.
            return (object)null;
        }
    }
}
