/*
 * Static helpers that build message text by inserting one to three values into format strings
 * obtained from StringResolver. Each one formats with the invariant culture, so the output does
 * not change with the current locale. Prefix and PrefixWithTag supply resolved leading text
 * without any formatting.
 */
using System.Globalization;

internal static class MessageFormatter2 {
    /// <summary>
    /// Public, static and not readonly, so any code can replace this value for every later reader.
    /// </summary>
    public static string Prefix = StringResolver.ResolveString(-1973396251);

    public static string PrefixWithTag(string value) {
        // Plain concatenation, not string.Format, so any braces in value are kept as written.
        return StringResolver.ResolveString(-1973396476) + value;
    }

    public static string FormatWrapped(string value) {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973395994), value);
    }

    public static string FormatPair(string first, string second) {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973396046), first, second);
    }

    public static string FormatObjects(DisplayValue first, DisplayValue second) {
        // The DisplayValue arguments are turned into text by string.Format through their own
        // formatting.
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973396106), first, second);
    }

    public static string FormatQuoted(string value) {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973395837), value);
    }

    public static string FormatBracketed(string value) {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973395640), value);
    }

    public static string FormatTriple(string first, string second, string third) {
        // Null parts become empty strings here; the other helpers pass nulls straight to
        // string.Format, which also renders a null argument as empty.
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973399302), first ?? string.Empty, second ?? string.Empty, third ?? string.Empty);
    }

    public static string FormatKeyValue(string key, string value) {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973399478), key, value);
    }

    public static string FormatParenthesized(string value) {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973399129), value);
    }

    public static string FormatTagged(string value) {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973398870), value);
    }

    public static string FormatLabeled(string value) {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973398942), value);
    }
}
