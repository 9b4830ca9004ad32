/*
 * Sits in front of an HttpClientHandler that uses default credentials. Before each request goes
 * on, it sets the ServicePoint connection lease timeout for the request's absolute URI to
 * HttpClientConfig.Timeout. A concurrent dictionary records the URIs already handled, so later
 * requests to the same UriIdentity skip the lookup. Responses are returned unchanged.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

internal sealed class ConnectionLeaseHandler : DelegatingHandler
{
    private readonly System.Collections.Concurrent.ConcurrentDictionary<UriIdentity, bool> servicePoints =
        new System.Collections.Concurrent.ConcurrentDictionary<UriIdentity, bool>();

    public ConnectionLeaseHandler()
    {
        InnerHandler = new HttpClientHandler { UseDefaultCredentials = true };
    }

    protected async override Task<HttpResponseMessage> SendAsync(
        HttpRequestMessage request, CancellationToken cancellationToken)
    {
        SetConnectionLeaseTimeout(request.RequestUri);
        HttpResponseMessage response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

        return response;
    }

    private void SetConnectionLeaseTimeout(Uri uri)
    {
        // Relative URIs have no host to look up a service point for, so they are skipped.
        if (!uri.IsAbsoluteUri)
        {
            return;
        }

        var key = new UriIdentity(uri);
        if (!servicePoints.TryGetValue(key, out _))
        {
            try
            {
                ServicePoint sp = ServicePointManager.FindServicePoint(uri);
                // The cast truncates the timeout's total milliseconds to an int.
                sp.ConnectionLeaseTimeout = (int)HttpClientConfig.Timeout.TotalMilliseconds;
            }
            catch (NotImplementedException)
            {
            }

            // The URI is marked even when the runtime throws NotImplementedException, so later
            // requests do not try again.
            servicePoints[key] = true;
        }
    }
}
