/*
 * Describes a named resource at a location, with optional prefix and suffix, as an
 * IMetadataProvider whose text forms are all built by FormatHelper. Name and location are
 * required, while prefix and suffix may be null. Equality and hashing both use the full ToString
 * text compared case-insensitively, so the two stay consistent with each other.
 */
using System;

internal sealed class ResourceLocator : IMetadataProvider
{
    private readonly string _name;
    private readonly string _prefix;
    private readonly string _location;
    private readonly string _suffix;

    public ResourceLocator(string name, string suffix, string prefix, string location)
    {
        // IsNullOrEmpty rejects empty strings as well as null, and both cases are reported as
        // ArgumentNullException.
        if (string.IsNullOrEmpty(name))
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973312617));
        }
        if (string.IsNullOrEmpty(location))
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973312614));
        }
        _name = name;
        _prefix = prefix;
        _location = location;
        _suffix = suffix;
    }

    public override string ToString()
    {
        // ToString feeds every field into one formatted string, and Equals and GetHashCode rely on
        // it, so changing this format changes which instances count as equal.
        return FormatHelper.FormatFull(_prefix, _name, StringResolver.ResolveString(-1973313474), _location, _suffix, null, Array.Empty<string>());
    }

    public string GetAuthor()
    {
        return FormatHelper.FormatAuthor(_prefix, _name);
    }

    public string GetVersion()
    {
        return FormatHelper.FormatVersion(StringResolver.ResolveString(-1973313474), _location, _suffix);
    }

    public string GetDescription()
    {
        return FormatHelper.FormatDescription(StringResolver.ResolveString(-1973313474), _location, _suffix, null, Array.Empty<string>());
    }

    public int GetPriority()
    {
        // A constant, identical for every instance whatever its fields.
        return 2003;
    }

    public override bool Equals(object obj)
    {
        // The runtime types must match exactly, so the as cast below cannot yield null.
        if (obj == null || GetType() != obj.GetType()) return false;
        ResourceLocator other = obj as ResourceLocator;
        return string.Equals(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);
    }

    public override int GetHashCode()
    {
        return StringComparer.OrdinalIgnoreCase.GetHashCode(ToString());
    }
}
