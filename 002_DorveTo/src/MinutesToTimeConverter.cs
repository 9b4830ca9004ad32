/*
 * Turns a double minute count into an hour and minute string built from resolved format strings,
 * and parses such a string back to minutes.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

public sealed class MinutesToTimeConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
	{
		DateTime today = DateTime.Today;
		DateTime dateTime = new DateTime(today.Year, 1, 1);
		if (value is double num)
		{
			// Only the time of day is kept: 1500 minutes gives hour 1, minute 0.
			DateTime dateTime2 = dateTime.AddMinutes(num);
			string hour = dateTime2.Hour.ToString(StringResolver.ResolveString(-1973336706) + 2);
			string minute = dateTime2.Minute.ToString(StringResolver.ResolveString(-1973336706) + 2);
			return string.Format(StringResolver.ResolveString(-1973082175), hour, minute);
		}
		return value;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
	{
		ClockTime clockTime = new ClockTime();
		string text = value.ToString();
		// Reads two digits at position 0 and two at position 3, so text shorter than five
		// characters throws.
		int hour = int.Parse(text.Substring(0, 2));
		int minute = int.Parse(text.Substring(3, 2));
		clockTime.SetTime(hour, minute);
		// Back to minutes, the unit Convert takes.
		return clockTime.GetSeconds() / 60d;
	}
}
