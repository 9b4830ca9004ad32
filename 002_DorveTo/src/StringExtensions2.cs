/*
 * String helpers that capitalize words after spaces, test for pure ASCII, list every match
 * position, and run a substring test that tolerates a null source.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class StringExtensions2
{
    public static string CapitalizeWords(this string str)
    {
        var splitChars = str.ToCharArray();

        if (splitChars.Length >= 1 && char.IsLower(splitChars[0]))
        {
            splitChars[0] = char.ToUpper(splitChars[0]);
        }

        // Only a space counts as a word break; for example, "hello world-wide" becomes "Hello
        // World-wide".
        for (int i = 1; i < splitChars.Length; i++)
        {
            if (splitChars[i - 1] == ' ' && char.IsLower(splitChars[i]))
                splitChars[i] = char.ToUpper(splitChars[i]);
        }

        return new string(splitChars);
    }

    public static bool IsAsciiOnly(string s)
    {
        // Non-ASCII characters become '?' on the ASCII round trip, so any such character makes the
        // two strings differ.
        var asciiEncoding = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(s));

        bool isAscii = (s == asciiEncoding);

        return isAscii;
    }

    public static IEnumerable<int> IndexesOf(string source, string value, StringComparison comparisonType)
    {
        if (string.IsNullOrEmpty(value))
            yield break;

        // The search resumes after each match, so matches do not overlap: "aaaa" searched for "aa"
        // yields 0 and 2.
        for (int index = 0; ; index += value.Length)
        {
            index = source.IndexOf(value, index, comparisonType);

            if (index == -1)
                yield break;

            yield return index;
        }
    }

    public static bool ContainsText(this string source, string value, StringComparison comparisonType)
    {
        if (source == null)
            return false;

        return source.IndexOf(value, comparisonType) >= 0;
    }
}
