/*
 * Metadata key for a unit. A non-empty name is required. Identity is the ToString text (author,
 * name and description joined by a resolved separator), compared ordinally and ignoring case.
 * Equals and GetHashCode both use that text, so equal keys hash alike, while version and priority
 * play no part in identity. The getters return lowercased text.
 */
using System;
using System.Text;

internal sealed class UnitKey : IMetadataProvider
{
    private readonly string name;
    private readonly string author;
    private readonly string description;
    private readonly string version;
    private readonly string priorityKey;

    public UnitKey(string name, string description, string author, string version, string priorityKey)
    {
        if (string.IsNullOrEmpty(name))
        {
            // An empty name is rejected with ArgumentNullException too, not only null.
            throw new ArgumentNullException(StringResolver.ResolveString(-1973312572));
        }

        this.description = description;
        this.name = name;
        this.author = author;
        this.version = version;
        this.priorityKey = priorityKey;
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        // Concatenating a null author or description adds nothing. Null and empty values therefore
        // give the same text and compare as equal.
        builder.Append(author + StringResolver.ResolveString(-1973303491));
        builder.Append(name + StringResolver.ResolveString(-1973303491));
        builder.Append(description);
        return builder.ToString();
    }

    public string GetAuthor()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(author ?? string.Empty);
        builder.Append(StringResolver.ResolveString(-1973303491));
        builder.Append(name);
        // Lowercases the whole author, separator and name string, so results differing only in
        // case are identical.
        return builder.ToString().ToLowerInvariant();
    }

    public string GetVersion()
    {
        // Unlike the other getters, version is lowercased without a null fallback.
        return version.ToLowerInvariant();
    }

    public string GetDescription()
    {
        return (description ?? string.Empty).ToLowerInvariant();
    }

    public int GetPriority()
    {
        // Priority is not stored. It is looked up in FormatHelper.Priorities on each call, so it
        // follows the table's current contents.
        return FormatHelper.Priorities[priorityKey];
    }

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        UnitKey other = obj as UnitKey;
        // The type check above ensures other is a UnitKey here.
        return string.Equals(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);
    }

    public override int GetHashCode()
    {
        // Uses the same OrdinalIgnoreCase rules as Equals, so keys equal up to case hash alike.
        return StringComparer.OrdinalIgnoreCase.GetHashCode(ToString());
    }
}
