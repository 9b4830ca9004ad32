/*
 * Converts a double day offset from January 1 of the current year into a short date string in the
 * binding culture, and turns a date string back into whole days since that day.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

public sealed class DayOfYearConverter : IValueConverter
{
	private static CultureInfo currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

	public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
	{
		DateTime today = DateTime.Today;
		DateTime dateTime = new DateTime(today.Year, 1, 1);
		if (value is double num)
		{
			return dateTime.AddDays(num).ToString(cultureInfo.DateTimeFormat.ShortDatePattern, cultureInfo);
		}
		return value;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
	{
		// Parses with the thread's culture, not cultureInfo; Days truncates, so January 3 of this
		// year gives 2.
		DateTime dateTime = DateTime.Parse(value.ToString());
		DateTime today = DateTime.Today;
		DateTime dateTime2 = new DateTime(today.Year, 1, 1);
		return dateTime.Subtract(dateTime2).Days;
	}
}
