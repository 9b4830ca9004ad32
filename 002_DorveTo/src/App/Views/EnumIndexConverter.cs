using System;
using System.Windows.Data;

namespace App.Views
{
    public sealed class EnumIndexConverter : IValueConverter
    {
        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            // Null maps to -1, which a selector reads as no selection; a non-null value must unbox
            // as int, or the cast throws.
            return value == null ? (object)-1 : (object)(int)value;
        }

        public object ConvertBack(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            // Takes an enum or nullable enum target type; position in the declared value list is
            // used, so this assumes values run from zero without gaps.
            Array values = Enum.GetValues(Nullable.GetUnderlyingType(targetType) ?? targetType);
            if (!(value is int))
                return values.GetValue(0);
            try
            {
                return values.GetValue((int)value);
            }
            catch (IndexOutOfRangeException)
            {
                return values.GetValue(0);
            }
        }
    }
}
