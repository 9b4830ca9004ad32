/*
 * Pairs a required key with a display label. The key's hash is computed once, at construction, by
 * a provider obtained from ServiceLocator2.
 */
using System;

public sealed class LabelledKey
{
    private string primaryKey;
    private string displayName;
    private string hashedKey;

    public LabelledKey(string primaryKey, string displayName)
    {
        // An argument that holds only whitespace counts as missing and also raises
        // ArgumentNullException; this holds for both arguments.
        if (string.IsNullOrWhiteSpace(primaryKey))
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973356952));
        }

        if (string.IsNullOrWhiteSpace(displayName))
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973356929));
        }

        IHashProvider2 hashProvider = ServiceLocator2.ResolveSettingsReader(null).GetOptions();
        SetDisplayName(displayName);
        SetPrimaryKey(primaryKey);
        SetHashedKey(hashProvider.ComputeHash(GetPrimaryKey()));
    }

    public string GetPrimaryKey()
    {
        return primaryKey;
    }

    private void SetPrimaryKey(string primaryKey)
    {
        this.primaryKey = primaryKey;
    }

    public string GetDisplayName()
    {
        return displayName;
    }

    private void SetDisplayName(string displayName)
    {
        this.displayName = displayName;
    }

    internal string GetHashedKey()
    {
        return hashedKey;
    }

    /// <summary>
    /// This setter is internal, so code in the same assembly can replace the hash after
    /// construction. The key and label setters are private.
    /// </summary>
    internal void SetHashedKey(string hashedKey)
    {
        this.hashedKey = hashedKey;
    }
}
