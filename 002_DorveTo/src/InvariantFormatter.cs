/*
 * Turns any value into culture-independent text. Null gives an empty string. Double and float use
 * one resolved format string with the invariant culture. Every other value goes through
 * Convert.ToString with that same culture.
 */
using System;
using System.Globalization;

internal static class InvariantFormatter
{
    public static string FormatInvariant(object value)
    {
        if (value == null)
        {
            return string.Empty;
        }

        CultureInfo culture = CultureInfo.InvariantCulture;
        if (value is double)
        {
            return ((double)value).ToString(StringResolver.ResolveString(-1973038901), culture);
        }

        if (value is float)
        {
            return ((float)value).ToString(StringResolver.ResolveString(-1973038901), culture);
        }

        return Convert.ToString(value, culture);
    }
}
