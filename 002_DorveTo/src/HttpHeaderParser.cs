internal sealed class HttpHeaderParser : IHttpHeaderParser
{
    /// <summary>
    /// A device-authentication challenge is answered without a device certificate: the answer
    /// echoes the challenge's context and version. Any other response gets no answer.
    /// </summary>
    public bool TryGetFileName(global::System.Net.Http.Headers.HttpResponseHeaders headers, global::System.Uri uri, out string fileName)
    {
        if (!IsChallengeResponse(headers))
        {
            fileName = null;
            return false;
        }

        fileName = FormatHeaderMessage(headers);
        return true;
    }

    public static global::System.Collections.Generic.IDictionary<string, string> ParseHeaderParameters(global::System.Net.Http.Headers.HttpResponseHeaders headers)
    {
        global::System.Collections.Generic.IDictionary<string, string> output = new global::System.Collections.Generic.Dictionary<string, string>();

        var auth = global::System.Linq.Enumerable.SingleOrDefault(headers.GetValues(StringResolver.ResolveString(-1973410138)));
        auth = auth.Substring(StringResolver.ResolveString(-1973410127).Length + 1);

        if (global::System.String.IsNullOrEmpty(auth))
            return output;

        foreach (var part in QueryStringParser.SplitWithQuotes(auth, ','))
        {
            var pair = QueryStringParser.SplitWithQuotes(part, '=');
            if (pair.Count == 2)
                output.Add(pair[0].Trim(), pair[1].Trim().Replace(StringResolver.ResolveString(-1973410240), global::System.String.Empty));
        }

        return output;
    }

    public static bool IsChallengeResponse(global::System.Net.Http.Headers.HttpResponseHeaders headers)
    {
        if (headers != null && headers.Contains(StringResolver.ResolveString(-1973410138)))
        {
            string foo = global::System.Linq.Enumerable.First(headers.GetValues(StringResolver.ResolveString(-1973410138)));
            return foo.StartsWith(StringResolver.ResolveString(-1973410127), global::System.StringComparison.OrdinalIgnoreCase);
        }

        return false;
    }

    public static string FormatHeaderMessage(global::System.Net.Http.Headers.HttpResponseHeaders headers)
    {
        var data = HttpHeaderParser.ParseHeaderParameters(headers);
        return global::System.String.Format(global::System.Globalization.CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973410232), data[StringResolver.ResolveString(-1973410177)], data[StringResolver.ResolveString(-1973410303)]);
    }

    public static string FormatHeaderMessage(global::System.Collections.Generic.Dictionary<string, string> r)
    {
        return global::System.String.Format(global::System.Globalization.CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973410232), r[StringResolver.ResolveString(-1973410177)], r[StringResolver.ResolveString(-1973410303)]);
    }

    public static bool IsNativeRuntimeMissing()
    {
        try
        {
            return !NativeRuntime.IsAvailable();
        }
        catch (global::System.DllNotFoundException)
        {
            return false;
        }
    }
}
