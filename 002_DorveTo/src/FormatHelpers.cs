/*
 * Builds short text fragments by inserting the given values into format templates fetched from
 * StringResolver, always using the invariant culture so the output does not depend on the
 * machine's locale.
 */
using System.Globalization;

internal static class FormatHelpers
{
    public static string FormatOperand(string operand)
    {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973319897), operand);
    }

    public static string FormatValue(string value)
    {
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973389086), value);
    }

    public static string FormatPair(string first, string second)
    {
        // The separator between the two values is itself a resolved string, passed as the second
        // format argument.
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973389131), first, StringResolver.ResolveString(-1973318694), second);
    }
}
