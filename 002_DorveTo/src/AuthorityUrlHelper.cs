/*
 * Combines a claims JSON string with a JSON object built from capability strings. ResolveAuthority
 * returns the claims untouched when there are no capabilities; otherwise it merges the parsed
 * claims into the capabilities object through ParseAuthority and writes the result as compact
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal static class AuthorityUrlHelper
{
    internal static string ResolveAuthority(string claims, IEnumerable<string> capabilities)
    {
        // With null or empty capabilities the claims string is returned as given and never parsed,
        // so null or malformed claims pass straight through.
        if (capabilities != null && capabilities.Any<string>())
        {
            JObject capabilitiesBag = CreateCapabilitiesBag(capabilities);
            return ParseAuthority(claims, capabilitiesBag).ToString(Formatting.None);
        }
        return claims;
    }

    internal static JObject ParseAuthority(string claims, JObject target)
    {
        // Null or empty claims leave target unchanged.
        if (!string.IsNullOrEmpty(claims))
        {
            JObject parsed;
            try
            {
                parsed = JObject.Parse(claims);
            }
            catch (JsonReaderException ex)
            {
                throw new MsalClientException(StringResolver.ResolveString(-1973320573), MessageFormatter2.FormatParenthesized(claims), ex);
            }
            JsonMergeSettings options = new JsonMergeSettings();
            // Union keeps one copy of items already present: merging ["a","b"] into a target array
            // ["a"] gives ["a","b"].
            options.MergeArrayHandling = MergeArrayHandling.Union;
            target.Merge(parsed, options);
        }
        return target;
    }

    private static JObject CreateCapabilitiesBag(IEnumerable<string> capabilities)
    {
        JObject bag = new JObject();
        string outerKey = StringResolver.ResolveString(-1973320544);
        string innerKey = StringResolver.ResolveString(-1973320513);
        string valuesKey = StringResolver.ResolveString(-1973320640);
        // Nests outerKey, innerKey and valuesKey, with the capabilities as a JSON array at the
        // deepest level.
        bag.Add(new JProperty(outerKey, new JObject(new JObject(new JProperty(innerKey, new JObject(new JProperty(valuesKey, new JArray(capabilities))))))));
        return bag;
    }
}
