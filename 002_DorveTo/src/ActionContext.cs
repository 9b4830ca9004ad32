/*
 * Parses an authority URL into a fixed set of values: the host, a base URL rebuilt from the host
 * and port, a tenant URL, the authority type and the validate-authority flag. CreateFromUrl
 * normalizes and validates a raw URL, takes the type from its first path segment and turns
 * validation off for B2C. The Renderer and Layout overloads instead build the URL from fixed
 * segments and always use Aad, with no normalizing or validation. The public constructor does the
 * parsing, and the getters return the fields it sets.
 */
using System;
using System.Globalization;

internal sealed class ActionContext
{
    private readonly string _host;
    private readonly string _tenantUrl;
    private readonly AuthorityType _authorityType;
    private readonly string _fullUrl;
    private readonly bool _validateAuthority;

    public ActionContext(AuthorityType authorityType, string url, bool validateAuthority)
    {
        _authorityType = authorityType;
        _validateAuthority = validateAuthority;

        // UriBuilder supplies the host and port. The full URL is formatted from the host alone, so
        // the port is added back through WithPort.
        var builder = new UriBuilder(url);
        _host = builder.Host;
        _fullUrl = UriBuilderExtensions.WithPort(
            string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973308113), GetHost()),
            builder.Port);

        // B2C URLs keep the first three path segments in the tenant URL. For example, a path
        // /a/b/c/d splits into a, b, c and d, and only a, b and c are used. Fewer than three
        // segments throws ArgumentException.
        if (GetAuthorityType() == AuthorityType.B2C)
        {
            var uri = new Uri(url);
            string[] segments = uri.AbsolutePath.Substring(1).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length < 3)
            {
                throw new ArgumentException(StringResolver.ResolveString(-1973307701));
            }

            _tenantUrl = string.Format(
                CultureInfo.InvariantCulture,
                StringResolver.ResolveString(-1973307837),
                uri.Authority,
                segments[0],
                segments[1],
                segments[2]);
            // Returning here means the readonly _tenantUrl is assigned only once, and B2C never
            // reaches the non-B2C form below.
            return;
        }

        // Non-B2C types keep only the first path segment, as GetTenantSegment returns it.
        _tenantUrl = UriBuilderExtensions.WithPort(
            string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973307806), builder.Uri.Authority, GetTenantSegment(url)),
            builder.Port);
    }

    /// <summary>
    /// Assigns values that are already computed, as given, without the parsing or checks of the
    /// public constructor.
    /// </summary>
    private ActionContext(string host, string tenantUrl, AuthorityType authorityType, string fullUrl, bool validateAuthority)
    {
        _host = host;
        _tenantUrl = tenantUrl;
        _authorityType = authorityType;
        _fullUrl = fullUrl;
        _validateAuthority = validateAuthority;
    }

    public string GetHost()
    {
        return _host;
    }

    public string GetTenantUrl()
    {
        return _tenantUrl;
    }

    public AuthorityType GetAuthorityType()
    {
        return _authorityType;
    }

    public string GetFullUrl()
    {
        return _fullUrl;
    }

    public bool GetValidateAuthority()
    {
        return _validateAuthority;
    }

    internal static ActionContext CreateFromUrl(string url, bool validateAuthority)
    {
        // Normalization runs before validation. A null URL stays null and ValidateUrl rejects it
        // with ArgumentNullException, and the suffix and lowercasing apply to the string that is
        // validated and stored.
        string normalizedUrl = NormalizeUrl(url);
        ValidateUrl(normalizedUrl);

        AuthorityType authorityType = DetermineAuthorityType(normalizedUrl);
        // B2C authorities get validateAuthority set to false whatever the caller passed.
        if (authorityType == AuthorityType.B2C)
        {
            validateAuthority = false;
        }

        return new ActionContext(authorityType, normalizedUrl, validateAuthority);
    }

    internal static ActionContext Create(Uri baseUri, Guid tenantId, bool validateAuthority)
    {
        // The GUID is written with one fixed format, so a GUID passed as text to the string
        // overload ends up in the same form. Resolution against baseUri follows Uri rules: if the
        // base path does not end in a slash, the tenant replaces its last segment.
        string url = new Uri(baseUri, tenantId.ToString(StringResolver.ResolveString(-1973336706))).AbsoluteUri;
        return CreateFromUrl(url, validateAuthority);
    }

    internal static ActionContext Create(Uri baseUri, string tenant, bool validateAuthority)
    {
        Guid tenantId;
        // Text that parses as a GUID goes through the Guid overload. Any other text is resolved
        // against baseUri as it is.
        if (Guid.TryParse(tenant, out tenantId))
        {
            return Create(baseUri, tenantId, validateAuthority);
        }

        return CreateFromUrl(new Uri(baseUri, tenant).AbsoluteUri, validateAuthority);
    }

    /// <summary>
    /// The Renderer overloads pass the built URL straight to the constructor. There is no
    /// NormalizeUrl, ValidateUrl or type detection, and the type is always Aad.
    /// </summary>
    internal static ActionContext Create(Renderer renderer, Guid tenantId, bool validateAuthority)
    {
        string url = BuildUrl(renderer, Layout.SingleTenant, tenantId.ToString(StringResolver.ResolveString(-1973336706)));
        return new ActionContext(AuthorityType.Aad, url, validateAuthority);
    }

    internal static ActionContext Create(Renderer renderer, string tenant, bool validateAuthority)
    {
        Guid tenantId;
        if (Guid.TryParse(tenant, out tenantId))
        {
            return Create(renderer, tenantId, validateAuthority);
        }

        string url = BuildUrl(renderer, Layout.SingleTenant, tenant);
        return new ActionContext(AuthorityType.Aad, url, validateAuthority);
    }

    /// <summary>
    /// Layout.SingleTenant throws InvalidOperationException here, because BuildUrl passes a null
    /// tenant to GetPolicySegment.
    /// </summary>
    internal static ActionContext Create(Renderer renderer, Layout layout, bool validateAuthority)
    {
        string url = BuildUrl(renderer, layout, null);
        return new ActionContext(AuthorityType.Aad, url, validateAuthority);
    }

    internal static ActionContext Create(Layout layout, bool validateAuthority)
    {
        string url = BuildUrl(Renderer.Public, layout, null);
        return new ActionContext(AuthorityType.Aad, url, validateAuthority);
    }

    /// <summary>
    /// These three factories take the URL as given and only fix the authority type.
    /// CreateWithoutValidation also fixes validation to false.
    /// </summary>
    internal static ActionContext Create(string url, bool validateAuthority)
    {
        return new ActionContext(AuthorityType.Aad, url, validateAuthority);
    }

    internal static ActionContext CreateDirect(string url, bool validateAuthority)
    {
        return new ActionContext(AuthorityType.Adfs, url, validateAuthority);
    }

    internal static ActionContext CreateWithoutValidation(string url)
    {
        return new ActionContext(AuthorityType.B2C, url, false);
    }

    /// <summary>
    /// Maps each listed Renderer to its own fixed segment. Any other value throws
    /// ArgumentException.
    /// </summary>
    internal static string GetTypeSegment(Renderer renderer)
    {
        switch (renderer)
        {
            case Renderer.Public:
                return StringResolver.ResolveString(-1973307779);
            case Renderer.China:
                return StringResolver.ResolveString(-1973307867);
            case Renderer.Germany:
                return StringResolver.ResolveString(-1973307442);
            case Renderer.Government:
                return StringResolver.ResolveString(-1973307415);
            default:
                throw new ArgumentException(StringResolver.ResolveString(-1973307504));
        }
    }

    /// <summary>
    /// Fixed layouts map to fixed segments. Only SingleTenant uses the caller's tenant, which must
    /// not be null, empty or whitespace.
    /// </summary>
    internal static string GetPolicySegment(Layout layout, string tenant)
    {
        switch (layout)
        {
            case Layout.AnyAccount:
                return StringResolver.ResolveString(-1973307479);
            case Layout.AnyOrganization:
                return StringResolver.ResolveString(-1973307462);
            case Layout.PersonalAccount:
                return StringResolver.ResolveString(-1973307562);
            case Layout.SingleTenant:
                if (string.IsNullOrWhiteSpace(tenant))
                {
                    throw new InvalidOperationException(StringResolver.ResolveString(-1973307546));
                }

                return tenant;
            default:
                throw new ArgumentException(StringResolver.ResolveString(-1973311274));
        }
    }

    /// <summary>
    /// Appends a fixed suffix unless the URL already ends with it (ignoring case), then lowercases
    /// the whole string with invariant rules. Null, empty or whitespace input gets no suffix, and
    /// null is returned as null.
    /// </summary>
    internal static string NormalizeUrl(string url)
    {
        if (!string.IsNullOrWhiteSpace(url) && !url.EndsWith(StringResolver.ResolveString(-1973305933), StringComparison.OrdinalIgnoreCase))
        {
            url += StringResolver.ResolveString(-1973305933);
        }

        return url?.ToLowerInvariant();
    }

    internal bool IsDefaultTenant()
    {
        // Compares the whole tenant URL, not a single segment, with one fixed value, ignoring
        // case.
        return string.Equals(GetTenantUrl(), StringResolver.ResolveString(-1973311250), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Checks in order that the URL is not null or whitespace, is a well-formed absolute URI, has a
    /// scheme equal to one fixed value, and has a path with something after its leading slash. Each
    /// failure throws, so a URL with only a host is rejected here before GetTenantSegment can fail
    /// on it.
    /// </summary>
    private static void ValidateUrl(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973311330));
        }

        if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973311323), StringResolver.ResolveString(-1973311415));
        }

        var uri = new Uri(url);
        if (uri.Scheme != StringResolver.ResolveString(-1973311396))
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973311392), StringResolver.ResolveString(-1973311458));
        }

        if (string.IsNullOrWhiteSpace(uri.AbsolutePath.Substring(1)))
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973311451), StringResolver.ResolveString(-1973311089));
        }
    }

    /// <summary>
    /// Joins the renderer segment and the policy segment through one fixed format string. Either
    /// lookup may throw first.
    /// </summary>
    private static string BuildUrl(Renderer renderer, Layout layout, string tenant)
    {
        string typeSegment = GetTypeSegment(renderer);
        string policySegment = GetPolicySegment(layout, tenant);
        return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973311086), typeSegment, policySegment);
    }

    /// <summary>
    /// Uri.Segments starts with the root and keeps each segment's trailing slash. For a path
    /// /abc/def the segments are /, abc/ and def, so this returns abc. A URL with no path segment
    /// throws InvalidOperationException.
    /// </summary>
    internal static string GetTenantSegment(string url)
    {
        var uri = new Uri(url);
        if (uri.Segments.Length < 2)
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973311068));
        }

        return uri.Segments[1].TrimEnd('/');
    }

    /// <summary>
    /// Only the first path segment decides the type. It is compared, ignoring case, with one fixed
    /// value for Adfs and another for B2C, and anything else gives Aad.
    /// </summary>
    private static AuthorityType DetermineAuthorityType(string url)
    {
        string tenantSegment = GetTenantSegment(url);
        if (string.Equals(tenantSegment, StringResolver.ResolveString(-1973311212), StringComparison.OrdinalIgnoreCase))
        {
            return AuthorityType.Adfs;
        }

        if (string.Equals(tenantSegment, StringResolver.ResolveString(-1973311205), StringComparison.OrdinalIgnoreCase))
        {
            return AuthorityType.B2C;
        }

        return AuthorityType.Aad;
    }
}
