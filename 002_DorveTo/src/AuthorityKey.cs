/*
 * Holds six identifying values and defines equality over five of them, so instances can serve as
 * keys in hash-based lookups. Authority and client are compared exactly, audience and scope
 * ignoring case, and kind by value. The tenant is stored but plays no part in equality or hashing.
 */
using System;
using System.Globalization;

internal sealed class AuthorityKey : IEquatable<AuthorityKey>
{
    private readonly string _authority;
    private readonly string _tenant;
    private readonly string _audience;
    private readonly string _client;
    private readonly string _scope;
    private readonly AuthorityKeyKind _kind;

    internal AuthorityKey(string authority, string tenant, string audience, AuthorityKeyKind kind, string client, string scope)
    {
        _authority = authority;
        _tenant = tenant;
        _audience = audience;
        _kind = kind;
        _client = client;
        _scope = scope;
    }

    public string GetAuthority()
    {
        return _authority;
    }

    public string GetTenant()
    {
        return _tenant;
    }

    public string GetAudience()
    {
        return _audience;
    }

    public string GetClient()
    {
        return _client;
    }

    public string GetScope()
    {
        return _scope;
    }

    public AuthorityKeyKind GetKind()
    {
        return _kind;
    }

    public override bool Equals(object obj)
    {
        var other = obj as AuthorityKey;
        if (other == null)
        {
            return false;
        }

        return Equals(other);
    }

    /// <summary>
    /// Identical instances return true at once, and a null argument returns false.
    /// </summary>
    public bool Equals(AuthorityKey other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (other == null)
        {
            return false;
        }

        return other.GetAuthority() == GetAuthority()
            && AudienceEquals(other.GetAudience())
            && other.GetClient() == GetClient()
            && ScopeEquals(other.GetScope())
            && other.GetKind() == GetKind();
    }

    /// <summary>
    /// Audience and scope are upper-cased before hashing, so keys that Equals treats as equal
    /// despite case also hash alike. The separator keeps adjacent fields from running together: ab
    /// plus c and a plus bc give different strings. Null fields add nothing to the concatenation.
    /// </summary>
    public override int GetHashCode()
    {
        string separator = StringResolver.ResolveString(-1973310834);
        return string.Concat(
            GetAuthority(),
            separator,
            GetAudience()?.ToUpperInvariant(),
            separator,
            GetClient(),
            separator,
            GetScope()?.ToUpperInvariant(),
            separator,
            ((int)GetKind()).ToString()).GetHashCode();
    }

    private bool AudienceEquals(string audience)
    {
        return string.Equals(audience, GetAudience(), StringComparison.OrdinalIgnoreCase);
    }

    private bool ScopeEquals(string scope)
    {
        return string.Equals(scope, GetScope(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Formats authority, tenant, audience, client and scope through one fixed format string. Kind
    /// is not included.
    /// </summary>
    private string Describe()
    {
        return string.Format(
            CultureInfo.InvariantCulture,
            StringResolver.ResolveString(-1973310481),
            GetAuthority(),
            GetTenant(),
            GetAudience(),
            GetClient(),
            GetScope());
    }
}
