using System.Collections.Generic;

/// <summary>
/// A named, versioned set of text properties that a scope reports: the derived records fill it
/// through the indexer.
/// </summary>
internal class IScopeTarget
{
    private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

    protected IScopeTarget()
    {
    }

    protected IScopeTarget(string name, string version)
    {
        Name = name;
        Version = version;
    }

    public string Name { get; }

    public string Version { get; }

    public IReadOnlyDictionary<string, string> Properties => properties;

    /// <summary>
    /// The address without its query and fragment (the records keep the query's names apart, and
    /// never its values).
    /// </summary>
    public static string GetRepoUrl(System.Uri uri)
    {
        return uri?.GetLeftPart(System.UriPartial.Path);
    }

    public string this[string key]
    {
        get => properties.TryGetValue(key, out string value) ? value : null;
        set => properties[key] = value;
    }
}
