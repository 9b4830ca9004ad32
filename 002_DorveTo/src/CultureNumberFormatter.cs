using System.Globalization;

internal sealed class CultureNumberFormatter : INumberFormatter
{
    /// <summary>
    /// The UI culture is looked up on every call, so output follows culture changes. Both overloads
    /// share one format string.
    /// </summary>
    string INumberFormatter.Format(double value)
    {
        CultureInfo culture = CultureService.GetUiCulture();
        return value.ToString(StringResolver.ResolveString(-1973055815), culture);
    }

    string INumberFormatter.Format(float value)
    {
        CultureInfo culture = CultureService.GetUiCulture();
        return value.ToString(StringResolver.ResolveString(-1973055815), culture);
    }

    /// <summary>
    /// Returns the culture's list separator, not a number format.
    /// </summary>
    string INumberFormatter.GetDefaultFormat()
    {
        return CultureService.GetUiCulture().TextInfo.ListSeparator;
    }
}
