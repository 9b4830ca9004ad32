/*
 * Hands every caller one shared HttpClient, built on first request with a ConnectionLeaseHandler
 * and HttpClientConfig settings; Lazy makes that creation thread-safe by default.
 */
using System;
using System.Net.Http;

internal sealed class SharedHttpClientProvider : IHttpClientProvider
{
    private static readonly Lazy<HttpClient> httpClient = new Lazy<HttpClient>(() => CreateClient());

    public HttpClient CreateHttpClient()
    {
        return httpClient.Value;
    }

    private static HttpClient CreateClient()
    {
        var client = new HttpClient(new ConnectionLeaseHandler());
        HttpClientConfig.Configure(client);
        return client;
    }
}
