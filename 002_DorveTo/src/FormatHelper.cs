using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Builds the texts that key the records of the sign-in cache: parts joined by '-', lower-cased, a
/// missing part left empty and a list of sources joined by spaces.
/// </summary>
internal static class FormatHelper
{
    private const string Separator = "-";

    /// <summary>
    /// The priority that a key of each kind reports (UnitKey.GetPriority), by the kind's name. No
    /// file names a kind for it, so it holds none: a lookup throws KeyNotFoundException.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, int> Priorities = new Dictionary<string, int>();

    public static string FormatFull(string owner, string name, string prefix, string key, string version, string qualifier, IEnumerable<string> sources)
    {
        return Join(FormatAuthor(owner, name), FormatDescription(prefix, key, version, qualifier, sources));
    }

    public static string FormatAuthor(string owner, string name)
    {
        return Join(owner, name);
    }

    public static string FormatDescription(string prefix, string key, string version, string qualifier, IEnumerable<string> sources)
    {
        var sourceList = sources == null ? string.Empty : string.Join(" ", sources.Where(source => !string.IsNullOrEmpty(source)));

        return Join(prefix, key, version, qualifier, sourceList);
    }

    public static string FormatVersion(string prefix, string key, string version)
    {
        return Join(prefix, key, version);
    }

    private static string Join(params string[] parts)
    {
        return string.Join(Separator, parts.Select(part => part ?? string.Empty)).ToLowerInvariant();
    }
}
