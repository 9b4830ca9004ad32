using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

/// <summary>
/// The check of an ADFS authority: the authority's host publishes its links (WebFinger, RFC 7033),
/// and one of them, of the trusted relation that HeaderMatcher looks for, must point back at the
/// authority. Nothing is fetched when the context asks for no validation.
/// </summary>
internal sealed partial class HeaderFilter
{
    public async Task ExecuteAsync(ActionContext context)
    {
        if (!context.GetValidateAuthority())
        {
            return;
        }

        string authority = new Uri(context.GetFullUrl()).GetLeftPart(UriPartial.Authority);
        var uri = new Uri(authority + "/.well-known/webfinger?resource=" + Uri.EscapeDataString(authority));
        HttpResponseSnapshot response = await _session.GetConnection().GetNavigationService()
            .GetAsync(uri, new Dictionary<string, string>(), _session.GetStateStore(), true, _session.GetCancellationToken())
            .ConfigureAwait(false);

        var matcher = new HeaderMatcher { ExpectedValue = authority };
        if (!ReadLinks(response.GetBody()).Any(matcher.Matches))
        {
            throw new InvalidOperationException("The authority is not among the trusted links of its host: " + authority);
        }
    }

    /// <summary>
    /// The document holds its links under "links", each with "rel" and "href", the labels that
    /// ItemLinks and LinkElement carry.
    /// </summary>
    private static IEnumerable<LinkElement> ReadLinks(string body)
    {
        JArray links = JObject.Parse(body)["links"] as JArray;
        if (links == null)
        {
            return Enumerable.Empty<LinkElement>();
        }

        return links.Select(link => new LinkElement { Relation = (string)link["rel"] ?? string.Empty, Url = (string)link["href"] ?? string.Empty });
    }
}
