/*
 * Replaces control characters in a string with printable text from a resolved lookup table.
 * EscapeControlChars first asks ContainsControlChars whether any character below a space other
 * than tab, or code 127, is present. Only then does it rebuild the string, putting table entries
 * in place of codes 0 to 31 and a separate resolved string in place of 127.
 */
using System.Text;

internal sealed class ControlCharEscaper
{
    /// <summary>
    /// Has 32 entries indexed directly by character code 0 to 31. Their order and count must match
    /// the check in EscapeControlChars, which never indexes past 31; the entry at 9 is never used
    /// because tab is skipped.
    /// </summary>
    private static readonly string[] ControlCharNames = new string[]
    {
        StringResolver.ResolveString(-1973414662),
        StringResolver.ResolveString(-1973414784),
        StringResolver.ResolveString(-1973414762),
        StringResolver.ResolveString(-1973414756),
        StringResolver.ResolveString(-1973414750),
        StringResolver.ResolveString(-1973414744),
        StringResolver.ResolveString(-1973414722),
        StringResolver.ResolveString(-1973414844),
        StringResolver.ResolveString(-1973414838),
        StringResolver.ResolveString(-1973414832),
        StringResolver.ResolveString(-1973414810),
        StringResolver.ResolveString(-1973414804),
        StringResolver.ResolveString(-1973414798),
        StringResolver.ResolveString(-1973414792),
        StringResolver.ResolveString(-1973414898),
        StringResolver.ResolveString(-1973414892),
        StringResolver.ResolveString(-1973414886),
        StringResolver.ResolveString(-1973414880),
        StringResolver.ResolveString(-1973414858),
        StringResolver.ResolveString(-1973414852),
        StringResolver.ResolveString(-1973414462),
        StringResolver.ResolveString(-1973414456),
        StringResolver.ResolveString(-1973414434),
        StringResolver.ResolveString(-1973414428),
        StringResolver.ResolveString(-1973414422),
        StringResolver.ResolveString(-1973414416),
        StringResolver.ResolveString(-1973414522),
        StringResolver.ResolveString(-1973414516),
        StringResolver.ResolveString(-1973414510),
        StringResolver.ResolveString(-1973414504),
        StringResolver.ResolveString(-1973414482),
        StringResolver.ResolveString(-1973414476)
    };

    public static string EscapeControlChars(string text)
    {
        string result = text;
        // When nothing needs escaping, the input instance is returned as is and no builder is
        // made. A null text throws when ContainsControlChars enumerates it.
        if (ContainsControlChars(text))
        {
            var builder = new StringBuilder();
            foreach (char character in text)
            {
                if (character < ' ' && character != '\t')
                {
                    builder.Append(ControlCharNames[character]);
                }
                else if (character == 127)
                {
                    builder.Append(StringResolver.ResolveString(-1973414470));
                }
                else
                {
                    builder.Append(character);
                }
            }

            result = builder.ToString();
        }

        return result;
    }

    private static bool ContainsControlChars(string text)
    {
        foreach (char character in text)
        {
            if ((character < ' ' && character != '\t') || character == 127)
            {
                return true;
            }
        }

        return false;
    }
}
