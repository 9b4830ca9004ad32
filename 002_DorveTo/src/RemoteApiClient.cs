/*
 * Wraps one HttpClient behind IHttpApiClient and rebuilds it from the current proxy settings
 * whenever it is reset. Each call forwards to that client. When the innermost cause of a failure
 * is an HttpRequestException, the call returns null; any other exception is rethrown. A static
 * constructor builds the shared application credentials once, before any instance exists.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Proxy;

internal sealed class RemoteApiClient : IResettable, IHttpApiClient
{
    /// <summary>
    /// Set exactly once, by the static constructor through LoadCredentials.
    /// </summary>
    private static readonly AppCredentials Credentials;
    private readonly IProxySettings proxySettings;
    private System.Net.Http.HttpClient httpClient;
    private FlagStore sessionFlags;
    private FlagStore requestFlags;

    static RemoteApiClient()
    {
        LoadCredentials(ref Credentials);
    }

    public RemoteApiClient(IProxySettings proxySettings)
    {
        this.proxySettings = proxySettings;
        // The client exists from construction, so calls can be made before any Reset.
        CreateHttpClient();
    }

    void IResettable.Reset()
    {
        httpClient?.Dispose();
        // Rebuilding reads the proxy settings afresh, so Reset is how changed proxy settings take
        // effect.
        CreateHttpClient();
    }

    async Task<HttpResponseMessage> IHttpApiClient.PostAsync<T>(string requestUri, T value, MediaTypeFormatter formatter)
    {
        try
        {
            var httpContent = new ObjectContent<T>(value, formatter);
            return await httpClient.PostAsync(requestUri, httpContent);
        }
        catch (Exception ex)
        {
            // When HandleException returns instead of throwing, the caller gets a null response,
            // so callers must treat null as a network failure.
            HandleException(ex);
            return null;
        }
    }

    async Task<HttpResponseMessage> IHttpApiClient.PostAsync(string requestUri, HttpContent content)
    {
        try
        {
            return await httpClient.PostAsync(requestUri, content);
        }
        catch (Exception ex)
        {
            HandleException(ex);
            return null;
        }
    }

    async Task<HttpResponseMessage> IHttpApiClient.PostAsync(string requestUri, HttpContent content, CancellationToken cancellationToken)
    {
        try
        {
            return await httpClient.PostAsync(requestUri, content, cancellationToken);
        }
        catch (Exception ex)
        {
            HandleException(ex);
            return null;
        }
    }

    async Task<HttpResponseMessage> IHttpApiClient.GetAsync(string requestUri)
    {
        try
        {
            return await httpClient.GetAsync(requestUri);
        }
        catch (Exception ex)
        {
            HandleException(ex);
            return null;
        }
    }

    async Task<HttpResponseMessage> IHttpApiClient.DeleteAsync(string requestUri)
    {
        try
        {
            return await httpClient.DeleteAsync(requestUri);
        }
        catch (Exception ex)
        {
            HandleException(ex);
            return null;
        }
    }

    string IHttpApiClient.GetBaseAddress()
    {
        // Null when the client has no BaseAddress.
        return httpClient.BaseAddress?.ToString();
    }

    private void HandleException(Exception ex)
    {
        // Nested AggregateExceptions are unwrapped through InnerException until a non-aggregate
        // remains: Aggregate(Aggregate(HttpRequestException)) resolves to the HttpRequestException
        // and is swallowed.
        var inner = ex;
        var agg = inner as AggregateException;
        while (agg != null)
        {
            inner = agg.InnerException;
            agg = inner as AggregateException;
        }

        // Every other exception type is rethrown to the caller.
        if (!(inner is System.Net.Http.HttpRequestException))
            throw ex;
    }

    private static string GetAppId()
    {
        return "<app-id>";
    }

    private static SecureString GetAppSecret()
    {
        // The secret is copied in character by character and then made read-only, so it cannot be
        // changed after it is returned.
        var secret = new SecureString();
        foreach (var character in "<app-secret>")
        {
            secret.AppendChar(character);
        }
        secret.MakeReadOnly();
        return secret;
    }

    /// <summary>
    /// A new handler is made per client, so disposing the client on Reset also releases its
    /// handler. The handler goes through the stored HTTP proxy when that is the chosen option, else
    /// through the system's default proxy.
    /// </summary>
    private void CreateHttpClient()
    {
        System.Net.Http.HttpMessageHandler handler;
        // The proxy user name and password from the settings are attached only when a WebProxy is
        // built.
        handler = new System.Net.Http.HttpClientHandler
        {
            Proxy = proxySettings.GetProxyOption() == ProxyServerOption.HttpProxy
                ? new WebProxy(proxySettings.GetProxyHost(), proxySettings.GetProxyPort())
                {
                    Credentials = new NetworkCredential(proxySettings.GetProxyUser(), proxySettings.GetProxyPassword())
                }
                : null
        };

        httpClient = new System.Net.Http.HttpClient (handler);
    }

    private static void LoadCredentials(ref AppCredentials appCredentials)
    {
        appCredentials = new AppCredentials(GetAppId(), GetAppSecret());
    }
}
