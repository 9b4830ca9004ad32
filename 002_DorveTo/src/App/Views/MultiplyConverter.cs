using System;
using System.Windows.Data;

namespace App.Views
{
    public sealed class MultiplyConverter : IValueConverter
    {
        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            // With value 10 and parameter "2" the result is 20.0. With value "abc" the failed
            // conversion leaves 0, so the product is 0, and a null value also gives 0.
            double num1 = 0.0;
            if (value != null)
            {
                try
                {
                    num1 = System.Convert.ToDouble(value);
                }
                catch
                {
                }
            }
            double num2 = 0.0;
            if (value != null)
            {
                try
                {
                    num2 = System.Convert.ToDouble(parameter);
                }
                catch
                {
                }
            }
            return (object)(num1 * num2);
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
