/*
 * Moves numbers between a bound int and a text field. Going forward, the value's own ToString is
 * shown, or empty text for null. Going back, the text is parsed with Convert.ToInt32, and
 * unparsable input becomes 0 instead of a binding error.
 */
using System;
using System.Windows.Data;

namespace App.Views
{
    public sealed class IntToStringConverter : IValueConverter
    {
        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            string str = string.Empty;
            if (value != null)
            {
                try
                {
                    str = value.ToString();
                }
                catch
                {
                }
            }
            return (object)str;
        }

        public object ConvertBack(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            int num = 0;
            if (value != null)
            {
                try
                {
                    // Every conversion failure is swallowed, so the text "abc" or "12.7" gives 0,
                    // while a boxed double 12.7 rounds to 13.
                    num = System.Convert.ToInt32(value);
                }
                catch
                {
                }
            }
            return (object)num;
        }
    }
}
