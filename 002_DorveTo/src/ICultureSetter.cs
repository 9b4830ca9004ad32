/*
 * Contract that applies general, UI, number, date and fallback cultures in one call.
 */
using System.Globalization;

internal interface ICultureSetter
{
    void ApplyCultures(CultureInfo culture, CultureInfo uiCulture, CultureInfo numberCulture, CultureInfo dateCulture, CultureInfo[] fallbackCultures);
}
