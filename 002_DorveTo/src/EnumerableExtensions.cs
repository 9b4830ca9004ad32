using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Queries over sequences of strings.
/// </summary>
internal static class EnumerableExtensions
{
    public static bool Contains(this IEnumerable<string> source, string value, StringComparison comparison)
    {
        return source.Any(item => string.Equals(item, value, comparison));
    }
}
