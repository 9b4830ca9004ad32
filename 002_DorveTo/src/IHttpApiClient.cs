/// <summary>
/// Thin HTTP contract that returns raw HttpResponseMessage objects for POST, GET and DELETE, so
/// checking the status and reading the body fall to the caller.
/// </summary>
interface IHttpApiClient {
    System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> PostAsync<T>(string requestUri, T value, System.Net.Http.Formatting.MediaTypeFormatter formatter);
    System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> PostAsync(string requestUri, System.Net.Http.HttpContent content);
    /// <summary>
    /// This is the only overload that accepts a CancellationToken; GET and DELETE cannot be
    /// cancelled through this contract.
    /// </summary>
    System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> PostAsync(string requestUri, System.Net.Http.HttpContent content, System.Threading.CancellationToken cancellationToken);
    System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> GetAsync(string requestUri);
    System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> DeleteAsync(string requestUri);
    /// <summary>
    /// The base address is returned as a string, not a Uri.
    /// </summary>
    string GetBaseAddress();
}
