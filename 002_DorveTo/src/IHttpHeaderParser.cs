/*
 * Uses the try pattern to get a file name from HTTP response headers and the request URI; the bool
 * result reports success.
 */
using System;
using System.Net.Http.Headers;

internal interface IHttpHeaderParser
{
    bool TryGetFileName(HttpResponseHeaders headers, Uri uri, out string fileName);
}
