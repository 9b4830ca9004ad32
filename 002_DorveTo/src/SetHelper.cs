/*
 * Extension helpers for sequences and dictionaries: a null-tolerant emptiness check, comma
 * joining, case-insensitive lookup, a filter that logs counts, and a merge that adds only missing
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Views;

internal static class SetHelper
{
    /// <summary>
    /// A null sequence counts as empty, so callers can skip null checks.
    /// </summary>
    internal static bool IsEmpty<T>(this IEnumerable<T> enumerable) =>
        enumerable is null || !enumerable.Any();

    internal static string JoinOrEmpty(this IEnumerable<string> source)
    {
        if (source.IsEmpty())
        {
            return string.Empty;
        }

        return string.Join(",", source);
    }

    /// <summary>
    /// Calls Equals on each element, so a null element throws.
    /// </summary>
    internal static bool ContainsIgnoreCase(this IEnumerable<string> source, string value)
        => source.Any(s => s.Equals(value, StringComparison.OrdinalIgnoreCase));

    internal static IReadOnlyList<T> WhereLogged<T>(this IReadOnlyList<T> source, Func<T, bool> filter, ILogger2 logger, string source2)
    {
        if (logger.IsEnabled(LogLevel.Verbose))
        {
            logger.Debug($"[{source2}][filtering-in] Count {source.Count}");
        }

        // Materializes the filtered result into a new list so the second count reflects it; the
        // caller's list is left unchanged.
        source = source.Where(filter).ToList();

        if (logger.IsEnabled(LogLevel.Verbose))
        {
            logger.Debug($"[{source2}][filtered-in] Passed-on {source.Count}");
        }

        return source;
    }

    internal static void MergeMissing<TKey, TValue>(this IDictionary<TKey, TValue> map, IDictionary<TKey, TValue> other)
    {
        other?.ToList().ForEach
        (
            entry =>
            {
                // Existing keys win: merging {a:2, b:3} into {a:1} gives {a:1, b:3}. A null other
                // adds nothing.
                if (!map.ContainsKey(entry.Key))
                {
                    map[entry.Key] = entry.Value;
                }
            }
        );
    }
}
