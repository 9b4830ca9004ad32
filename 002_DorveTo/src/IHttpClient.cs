/// <summary>
/// HTTP client contract. Each request returns an HttpResponseSnapshot and takes headers, an
/// ILogger2 and a CancellationToken, and the timeout is exposed as a long.
/// </summary>
internal interface IHttpClient {
    long GetTimeout();
    /// <summary>
    /// Two POST overloads: one sends a string form dictionary, the other arbitrary HttpContent.
    /// </summary>
    System.Threading.Tasks.Task<HttpResponseSnapshot> PostAsync(System.Uri uri, System.Collections.Generic.IDictionary<string, string> headers, System.Collections.Generic.IDictionary<string, string> form, ILogger2 logger, System.Threading.CancellationToken cancellationToken);
    System.Threading.Tasks.Task<HttpResponseSnapshot> PostAsync(System.Uri uri, System.Collections.Generic.IDictionary<string, string> headers, System.Net.Http.HttpContent content, ILogger2 logger, System.Threading.CancellationToken cancellationToken);
    /// <summary>
    /// Only GET takes ensureSuccess; PUT requires a concrete Dictionary and StringContent.
    /// </summary>
    System.Threading.Tasks.Task<HttpResponseSnapshot> GetAsync(System.Uri uri, System.Collections.Generic.IDictionary<string, string> headers, ILogger2 logger, bool ensureSuccess, System.Threading.CancellationToken cancellationToken);
    System.Threading.Tasks.Task<HttpResponseSnapshot> PutAsync(System.Uri uri, System.Collections.Generic.Dictionary<string, string> headers, System.Net.Http.StringContent content, ILogger2 logger, System.Threading.CancellationToken cancellationToken);
}
