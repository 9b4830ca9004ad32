/*
 * Holds two required strings and turns them into lowercased metadata text. Equality and hashing
 * both go through ToString, so two keys match when their combined lowercased text matches,
 * whatever case they were built with. For example, ("A","B") and ("a","b") are equal.
 */
using System;

internal sealed class CompositeKey : IMetadataProvider
{
    private readonly string primaryKey;
    private readonly string secondaryKey;

    public CompositeKey(string primaryKey, string secondaryKey)
    {
        // Both parts are checked before either is stored, so a key never holds a null part.
        if (primaryKey == null)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973312565));
        }

        if (secondaryKey == null)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973312546));
        }

        this.primaryKey = primaryKey;
        this.secondaryKey = secondaryKey;
    }

    /// <summary>
    /// The secondary part comes first in this text. Equals and GetHashCode depend on this
    /// lowercasing.
    /// </summary>
    public override string ToString() =>
        (StringResolver.ResolveString(-1973312539) + secondaryKey + StringResolver.ResolveString(-1973303491) + primaryKey).ToLowerInvariant();

    public string GetDescription() => (StringResolver.ResolveString(-1973312528) + primaryKey).ToLowerInvariant();

    public string GetVersion() => StringResolver.ResolveString(-1973312625);

    public string GetAuthor() => (secondaryKey ?? string.Empty).ToLowerInvariant();

    public int GetPriority() => 3001;

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        CompositeKey other = obj as CompositeKey;
        // The exact type check above ensures that other is not null here.
        return string.Equals(ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);
    }

    public override int GetHashCode() => ToString().GetHashCode();
}
