/*
 * Converts between a bound value and a bool that says whether the value matches the converter
 * parameter as text, ignoring case. This suits a group of toggles where each one is bound to a
 * single option.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.Views
{
    public sealed class StringEqualsToBoolConverter : IValueConverter
    {
        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            // Two nulls match, and a null value against a non-null parameter does not. After that,
            // a null parameter is compared as empty text, so value "" with no parameter gives
            // true.
            if (parameter == null && value == null)
                return (object)true;
            if (value == null)
                return (object)false;
            string str1 = value.ToString();
            string str2 = parameter != null ? parameter.ToString() : (string)null;
            if (str2 == null)
                str2 = string.Empty;
            string str3 = str2;
            return (object)str1.Equals(str3, StringComparison.InvariantCultureIgnoreCase);
        }

        public object ConvertBack(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            // Only a true result writes the parameter back. False returns DoNothing, so unchecking
            // one toggle leaves the source as it is for the newly checked toggle to set.
            return !value.Equals((object)true) ? Binding.DoNothing : parameter;
        }
    }
}
