using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Reads and writes key=value lists: query strings, form bodies and header parameters.
/// </summary>
internal static class QueryStringParser
{
    public static Dictionary<string, string> Parse(string input, char delimiter, bool urlDecode, object context)
    {
        return Parse(input, delimiter, urlDecode, false, context);
    }

    /// <summary>
    /// Splits the input at the delimiter (not inside double quotes) and each part at its first '=';
    /// the first of two equal keys wins. The context is the caller's request, which this does not
    /// need.
    /// </summary>
    public static Dictionary<string, string> Parse(string input, char delimiter, bool urlDecode, bool lowercaseKeys, object context)
    {
        var result = new Dictionary<string, string>();
        foreach (string part in SplitWithQuotes(input, delimiter))
        {
            string[] pair = part.Split(new[] { '=' }, 2);
            if (pair.Length != 2)
            {
                continue;
            }
            string key = pair[0].Trim();
            string value = pair[1].Trim();
            if (urlDecode)
            {
                key = UrlDecode(key);
                value = UrlDecode(value);
            }
            if (lowercaseKeys)
            {
                key = key.ToLowerInvariant();
            }
            if (key.Length > 0 && !result.ContainsKey(key))
            {
                result.Add(key, value);
            }
        }
        return result;
    }

    /// <summary>
    /// The trimmed, non-empty parts of the input between delimiters that stand outside double
    /// quotes.
    /// </summary>
    public static List<string> SplitWithQuotes(string input, char delimiter)
    {
        var parts = new List<string>();
        if (string.IsNullOrEmpty(input))
        {
            return parts;
        }
        int start = 0;
        bool quoted = false;
        for (int i = 0; i <= input.Length; i++)
        {
            if (i == input.Length || (input[i] == delimiter && !quoted))
            {
                string part = input.Substring(start, i - start).Trim();
                if (part.Length > 0)
                {
                    parts.Add(part);
                }
                start = i + 1;
            }
            else if (input[i] == '"')
            {
                quoted = !quoted;
            }
        }
        return parts;
    }

    public static string ToQueryString(IDictionary<string, string> parameters)
    {
        return string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
    }

    public static string DecodeBytes(byte[] bytes)
    {
        return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
    }

    private static string UrlDecode(string text)
    {
        return Uri.UnescapeDataString(text.Replace('+', ' '));
    }
}
