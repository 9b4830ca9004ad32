using System;

/// <summary>
/// Formats a message with the given culture, for the messages of the JSON and web classes.
/// </summary>
internal static class MessageFormatter
{
    public static string FormatWith(string format, IFormatProvider provider, params object[] args)
    {
        return string.Format(provider, format, args);
    }
}
