/*
 * Public factory contract with one method returning an HttpClient to callers.
 */
using System.Net.Http;

public interface IHttpClientProvider
{
    HttpClient CreateHttpClient();
}
