/*
 * Describes a resource by name, key, source and optional owner, version and qualifier, and turns
 * them into text through FormatHelper. Equality and hashing both work on the full ToString text
 * compared without regard to case, so two keys whose parts format the same are interchangeable in
 * sets and dictionaries.
 */
using System;

internal sealed class ResourceKey : IMetadataProvider
{
    private readonly string key;
    private readonly string name;
    private readonly string owner;
    private readonly string qualifier;
    private readonly string version;
    private readonly string source;
    private readonly string prefix;
    private readonly string[] sources;

    internal ResourceKey(string name, string version, string owner, string key, string qualifier, string source)
    {
        // Name, key and source must be non-empty; an empty string throws ArgumentNullException
        // just as null does. Owner, version and qualifier may be null.
        if (string.IsNullOrEmpty(name))
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973312903));
        }
        if (string.IsNullOrEmpty(key))
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973313012));
        }
        if (string.IsNullOrEmpty(source))
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973313005));
        }
        this.name = name;
        this.owner = owner;
        this.key = key;
        this.qualifier = qualifier;
        this.source = source;
        this.version = version;
        prefix = StringResolver.ResolveString(-1973313515);
        // Only a source accepted by NameFilter fills sources and switches prefix; otherwise
        // sources stays null and is passed to FormatHelper that way.
        if (NameFilter.IsAllowedName(source))
        {
            sources = new string[] { this.source };
            prefix = StringResolver.ResolveString(-1973312986);
        }
    }

    /// <summary>
    /// Returns the raw version, unlike GetVersion, which formats it together with prefix and key.
    /// </summary>
    internal string GetVersion2()
    {
        return version;
    }

    public override string ToString()
    {
        return FormatHelper.FormatFull(owner, name, prefix, key, version, qualifier, sources);
    }

    public string GetAuthor()
    {
        return FormatHelper.FormatAuthor(owner, name);
    }

    public string GetDescription()
    {
        return FormatHelper.FormatDescription(prefix, key, version, qualifier, sources);
    }

    public string GetVersion()
    {
        return FormatHelper.FormatVersion(prefix, key, version);
    }

    public int GetPriority()
    {
        return 2001;
    }

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }
        ResourceKey other = obj as ResourceKey;
        return string.Equals(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);
    }

    public override int GetHashCode()
    {
        return StringComparer.OrdinalIgnoreCase.GetHashCode(ToString());
    }
}
