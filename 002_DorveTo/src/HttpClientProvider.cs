/*
 * Gives every caller one shared HttpClient, built lazily on first request with default credentials
 * and set up by HttpClientConfig.Configure before it is handed out.
 */
using System;
using System.Net.Http;

internal sealed class HttpClientProvider : IHttpClientProvider
{
    private static readonly Lazy<HttpClient> sharedClient = new Lazy<HttpClient>(() => CreateClient());

    private static HttpClient CreateClient()
    {
        HttpClient client = new HttpClient(new HttpClientHandler { UseDefaultCredentials = true });
        HttpClientConfig.Configure(client);
        return client;
    }

    public HttpClient CreateHttpClient()
    {
        return sharedClient.Value;
    }
}
