/*
 * Asynchronously lists available languages as string pairs and sets a culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

internal interface ILocalization
{
	Task<IReadOnlyList<Tuple<string, string>>> GetLanguagesAsync();

	Task SetCultureAsync(CultureInfo culture);
}
