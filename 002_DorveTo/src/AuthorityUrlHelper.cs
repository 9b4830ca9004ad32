using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Identity.Client;

internal static class AuthorityUrlHelper
{
    internal static string ResolveAuthority(string claims, IEnumerable<string> capabilities)
    {
        // Without capabilities the claims string is returned unchanged, even when null or empty.
        if (capabilities != null && capabilities.Any<string>())
        {
            PropertyBag capabilitiesBag = CreateCapabilitiesBag(capabilities);
            // Capabilities go in first and the claims are merged over them, then serialised back
            // to text.
            return ParseAuthority(claims, capabilitiesBag).Serialize(TraceOptions.None, Array.Empty<ValueSerializer>());
        }
        return claims;
    }

    internal static PropertyBag ParseAuthority(string claims, PropertyBag target)
    {
        // Null or empty claims leave the target untouched.
        if (!string.IsNullOrEmpty(claims))
        {
            PropertyBag parsed;
            try
            {
                parsed = PropertyBag.Parse(claims);
            }
            catch (CodedException ex)
            {
                // A parse failure is rethrown as a client exception carrying the claims text and
                // the original error.
                throw new MsalClientException(StringResolver.ResolveString(-1973320573), MessageFormatter2.FormatParenthesized(claims), ex);
            }
            ParseOptions options = new ParseOptions();
            // Union mode combines both bags so keys from either side survive the merge.
            options.SetMode(ParamFlag.Union);
            target.Merge(parsed, options);
        }
        return target;
    }

    private static PropertyBag CreateCapabilitiesBag(IEnumerable<string> capabilities)
    {
        PropertyBag bag = new PropertyBag();
        string outerKey = StringResolver.ResolveString(-1973320544);
        string innerKey = StringResolver.ResolveString(-1973320513);
        string valuesKey = StringResolver.ResolveString(-1973320640);
        // Builds a nested bag: outer key, then an unnamed level, then inner key holding the
        // capability list.
        bag.Add(new ParameterPair(outerKey, new PropertyBag(new PropertyBag(new ParameterPair(innerKey, new PropertyBag(new ParameterPair(valuesKey, new ParameterValue(capabilities))))))));
        return bag;
    }
}
