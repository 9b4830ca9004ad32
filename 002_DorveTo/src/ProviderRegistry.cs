/*
 * Registers a fixed set of provider descriptions by alias in a static constructor. It answers
 * lookups by name, and it builds requests only when every supplied name is known. Register maps
 * each alias to its OpenResult and records it in knownNames. Of the five groups, only the first
 * group's aliases also go into primaryNames through RegisterNames. All state is static and is
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ProviderRegistry : IRequestFactory
{
    /// <summary>
    /// This dictionary uses the default case-sensitive comparer, while both sets ignore case. A
    /// name can therefore pass the set checks yet miss here because of its casing.
    /// </summary>
    private static readonly IDictionary<string, OpenResult> entries;
    private static readonly ISet<string> knownNames;
    private static readonly ISet<string> primaryNames;

    static ProviderRegistry()
    {
        entries = new Dictionary<string, OpenResult>();
        knownNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        primaryNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        var first = new OpenResult
        {
            Aliases = new[]
            {
                StringResolver.ResolveString(-1973316254),
                StringResolver.ResolveString(-1973316350),
                StringResolver.ResolveString(-1973316326),
                StringResolver.ResolveString(-1973316304)
            },
            PreferredNetwork = StringResolver.ResolveString(-1973316254),
            PreferredCache = StringResolver.ResolveString(-1973316350)
        };
        var second = new OpenResult
        {
            Aliases = new[] { StringResolver.ResolveString(-1973315894), StringResolver.ResolveString(-1973315851) },
            PreferredNetwork = StringResolver.ResolveString(-1973315894),
            PreferredCache = StringResolver.ResolveString(-1973315894)
        };
        var third = new OpenResult
        {
            Aliases = new[] { StringResolver.ResolveString(-1973315946) },
            PreferredNetwork = StringResolver.ResolveString(-1973315946),
            PreferredCache = StringResolver.ResolveString(-1973315946)
        };
        var fourth = new OpenResult
        {
            Aliases = new[] { StringResolver.ResolveString(-1973315927), StringResolver.ResolveString(-1973316024) },
            PreferredNetwork = StringResolver.ResolveString(-1973315927),
            PreferredCache = StringResolver.ResolveString(-1973315927)
        };
        var fifth = new OpenResult
        {
            Aliases = new[] { StringResolver.ResolveString(-1973315990) },
            PreferredNetwork = StringResolver.ResolveString(-1973315990),
            PreferredCache = StringResolver.ResolveString(-1973315990)
        };

        Register(first);
        Register(second);
        Register(third);
        Register(fourth);
        Register(fifth);
        // Only the first group is passed here, so IsRegistered is true for its four aliases and
        // false for every other alias.
        RegisterNames(first);
    }

    public static bool IsRegistered(string name) => primaryNames.Contains(name);

    public OpenResult CreateRequest(string name, IEnumerable<string> names, ILogger2 logger)
    {
        if (names == null)
        {
            // A null list is treated as empty. All() returns true on an empty sequence, so the
            // lookup still happens.
            names = Enumerable.Empty<string>();
        }

        if (names.All(n => SetHelper.ContainsIgnoreCase(knownNames, n)))
        {
            // If the name is missing, the result stays null; the null is logged as not found and
            // returned. A null name makes Dictionary.TryGetValue throw ArgumentNullException.
            entries.TryGetValue(name, out var result);
            logger.Debug(string.Format(StringResolver.ResolveString(-1973316087), name, result != null));
            return result;
        }

        logger.WarnDetail(
            StringResolver.ResolveString(-1973315615) + string.Join(StringResolver.ResolveString(-1973307195), names) + StringResolver.ResolveString(-1973307195),
            StringResolver.ResolveString(-1973315718));
        // Callers get null both for an unknown name in the list and for a missing entry, and only
        // the first case logs a warning.
        return null;
    }

    /// <summary>
    /// Despite the name, the match ignores case because of the set's comparer.
    /// </summary>
    public static bool IsExact(string name) => knownNames.Contains(name);

    public static bool TryGetEntry(string name, out string entry)
    {
        if (entries.TryGetValue(name, out var result))
        {
            entry = result.PreferredNetwork;
            return true;
        }
        entry = null;
        return false;
    }

    /// <summary>
    /// The live static dictionary is returned, so changes made by a caller affect every later
    /// lookup.
    /// </summary>
    public static IDictionary<string, OpenResult> GetEntries() => entries;

    internal static void Register(OpenResult result)
    {
        foreach (var name in result.Aliases)
        {
            // The indexer overwrites an existing alias, so a later registration wins over an
            // earlier one. Repeated adds to the set are ignored.
            entries[name] = result;
            knownNames.Add(name);
        }
    }

    internal static void RegisterNames(OpenResult result)
    {
        foreach (var name in result.Aliases)
        {
            primaryNames.Add(name);
        }
    }
}
