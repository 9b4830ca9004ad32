/*
 * Resolves tenant URLs from the action context. The constructor takes the tenant segment once,
 * CachedUrl returns it, and the Is methods compare it with resolved constant strings to classify
 * the tenant. ResolveUrl builds a URL from the tenant URL's authority and a given string, or else
 * returns the tenant URL. The display methods insert the tenant URL into resolved templates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal class UrlResolver : UrlProviderBase
{

    private readonly string tenantSegment;

    internal UrlResolver(ActionContext environment) : base(environment)
    {
        tenantSegment = ActionContext.GetTenantSegment(GetContext().GetTenantUrl());
    }

    /// <summary>
    /// Known-host matching ignores case, unlike the Equals checks below, which compare ordinally
    /// and exactly.
    /// </summary>
    private static readonly ISet<string> knownHosts = new HashSet<string>(new[] {StringResolver.ResolveString(-1973307479),
        StringResolver.ResolveString(-1973307462), StringResolver.ResolveString(-1973307562)}, StringComparer.OrdinalIgnoreCase);

    internal override string CachedUrl() => tenantSegment;

    internal bool IsExternalUrl() => !CachedUrl().Equals(StringResolver.ResolveString(-1973307479)) &&
                           !CachedUrl().Equals(StringResolver.ResolveString(-1973307562)) &&
                           !CachedUrl().Equals(StringResolver.ResolveString(-1973314279));

    internal bool IsTrustedUrl() => CachedUrl().Equals(StringResolver.ResolveString(-1973307562)) ||
                           CachedUrl().Equals(StringResolver.ResolveString(-1973314279));

    internal bool IsKnownHostUrl() => IsKnownHost(CachedUrl());

    internal static bool IsKnownHost(string secretKey) => !string.IsNullOrEmpty(secretKey) &&
                           knownHosts.Contains(secretKey);

    internal override string ResolveUrl(string s, bool forceHttp = false)
    {
        // A null or empty string always returns the tenant URL unchanged; otherwise forceHttp or a
        // known host builds a new URL.
        if (!string.IsNullOrEmpty(s) && (forceHttp || IsKnownHostUrl()))
        {
            // The tenant URL must be absolute here, or the Uri constructor throws.
            var uri = new Uri(GetContext().GetTenantUrl());
            return string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973307806), uri.Authority, s);
        }

        return GetContext().GetTenantUrl();
    }

    internal override string DisplayTitle() => string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973313844), GetContext().GetTenantUrl());

    internal override string DisplayLabel() => string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973313821), GetContext().GetTenantUrl());

    internal override string DisplayCaption() => string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973313918), GetContext().GetTenantUrl());
}
