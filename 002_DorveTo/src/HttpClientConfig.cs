/*
 * Holds a 60-second timeout value and applies client defaults: a response buffer cap of 1,048,576
 * bytes and one Accept media type, replacing any already set.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

internal static class HttpClientConfig
{
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

    public static void Configure(HttpClient client)
    {
        client.MaxResponseContentBufferSize = 1024 * 1024;
        client.DefaultRequestHeaders.Accept.Clear();
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(StringResolver.ResolveString(-1973315415)));
    }
}
