/*
 * Read-only cultures for the operating system and the application, each in UI and formatting
 * forms, plus a number-format culture and the app's available cultures.
 */
using System.Collections.Generic;
using System.Globalization;

public interface ICultureProvider
{
	CultureInfo OperatingSystemUICulture { get; }

	CultureInfo OperatingSystemCulture { get; }

	CultureInfo ApplicationUICulture { get; }

	CultureInfo ApplicationCulture { get; }

	CultureInfo NumberFormatUiCulture { get; }

	IReadOnlyList<CultureInfo> AvailableAppCultures { get; }
}
