// Stand-in for the routine that the shipped program uses to keep its own strings from a reader.
// It decodes nothing: each key comes back as its own invariant digits, so that the code runs.
using System.Globalization;

internal static class StringResolver
{
    public static string ResolveString(int key)
    {
        return key.ToString(CultureInfo.InvariantCulture);
    }
}
