/*
 * Holds the parts of an HTTP response (headers, status code, reason phrase and body text) in
 * fields that are read and replaced through paired get and set methods. It can also flatten the
 * headers into a plain string dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;

internal sealed class HttpResponseSnapshot
{
    private HttpResponseHeaders headers;
    private HttpStatusCode statusCode;
    private string reasonPhrase;
    private string body;

    public HttpResponseHeaders GetHeaders()
    {
        return headers;
    }

    public void SetHeaders(HttpResponseHeaders value)
    {
        headers = value;
    }

    /// <summary>
    /// Gives an empty dictionary while no headers are set. Each key keeps only its first value, so
    /// a header with values "a" and "b" maps to "a".
    /// </summary>
    public IDictionary<string, string> FlattenHeaders()
    {
        var result = new Dictionary<string, string>();
        if (GetHeaders() != null)
        {
            foreach (KeyValuePair<string, IEnumerable<string>> header in GetHeaders())
            {
                result[header.Key] = header.Value.First();
            }
        }
        return result;
    }

    public HttpStatusCode GetStatusCode()
    {
        return statusCode;
    }

    public void SetStatusCode(HttpStatusCode value)
    {
        statusCode = value;
    }

    public string GetReasonPhrase()
    {
        return reasonPhrase;
    }

    public void SetReasonPhrase(string value)
    {
        reasonPhrase = value;
    }

    public string GetBody()
    {
        return body;
    }

    public void SetBody(string value)
    {
        body = value;
    }
}
