/*
 * Turns an authorization redirect, given either as a URI string or as a byte buffer of query text,
 * into an AuthResult. ParseUri and ParseBytes each split the query on '&' with QueryStringParser
 * and pass the resulting dictionary to Parse. Parse either returns an error result, when a
 * particular key is present, or copies the code, state, scope and redirect values into a result
 * whose kind is None. The Create overloads build error results. Outside code can read the kind
 * through GetKind but cannot change it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Parameters returned by an authorization redirect.
/// </summary>
[ModelMarker]
[Flag(Enabled = true)]
internal sealed class AuthResult
{
    /// <summary>
    /// Written only through the private SetKind. None marks a successful parse, and any other value
    /// marks an error result.
    /// </summary>
    private ResultCode2 kind;
    private string redirectUri;
    private string errorCode;
    private string errorDescription;
    private string state;
    private string scope;
    private string code;

    /// <summary>
    /// Creates a new result based the parameters contained within the Uri.
    /// Throws exceptions if invalid.
    /// </summary>
    /// <param name="uri">The Uri possibly containing parameters required to initialize this result.</param>
    /// <returns>The appropriately initialized result.</returns>
    public static AuthResult ParseUri(string uri)
    {
        if (string.IsNullOrWhiteSpace(uri))
        {
            return Create(ResultCode2.MissingParameters, StringResolver.ResolveString(-1973357719), StringResolver.ResolveString(-1973357811));
        }
        // The Uri constructor throws UriFormatException when the string is not an absolute URI, so
        // that case escapes as an exception instead of becoming an error result.
        Uri u = new Uri(uri);
        string p = u.Query;
        if (string.IsNullOrWhiteSpace(p))
        {
            return Create(ResultCode2.MissingParameters, StringResolver.ResolveString(-1973357719), StringResolver.ResolveString(-1973357811));
        }

        // remove '?' so split is on & and not the first param value
        p = p.Substring(1);
        var inputs = QueryStringParser.Parse(p, '&', true, null);

        // The full original string goes along so that Parse can fall back on it as the redirect
        // URI.
        return Parse(inputs, uri);

    }

    /// <summary>
    /// Constructs a result based on a byte array representing a string the Uri format.
    /// Throws exceptions if invalid.
    /// </summary>
    /// <param name="urlBytes"></param>
    /// <returns>The appropriately initialized result.</returns>
    public static AuthResult ParseBytes(byte[] urlBytes)
    {
        if (urlBytes == null)
        {
            return Create(ResultCode2.MissingParameters, StringResolver.ResolveString(-1973357719), StringResolver.ResolveString(-1973357811));
        }
        // The bytes are decoded with the platform default encoding, and trailing NUL characters
        // are cut off, such as zero padding in a fixed-size buffer. No leading '?' is stripped
        // here.
        Dictionary<string, string> inputs = QueryStringParser.Parse(System.Text.Encoding.Default.GetString(urlBytes).TrimEnd('\0'), '&', true, null);
        // No original string is given, so the text itself must carry the redirect key, or the
        // result becomes MissingParameters.
        return Parse(inputs, null);

    }

    /// <summary>
    /// Interprets the different parameters based on dictionary inputs.
    /// </summary>
    /// <param name="inputs"></param>
    /// <returns>The appropriately initialized result.</returns>
    private static AuthResult Parse(Dictionary<string, string> inputs, string original)
    {
        // This key is checked first, so when it is present all other keys are ignored. The result
        // is then ErrorWhileFormating, and its description is null when the second key is absent.
        if (inputs.ContainsKey(StringResolver.ResolveString(-1973417626)))
        {
            return Create(ResultCode2.ErrorWhileFormating, inputs[StringResolver.ResolveString(-1973417626)], inputs.ContainsKey(StringResolver.ResolveString(-1973398748)) ? inputs[StringResolver.ResolveString(-1973398748)] : null);
        }
        AuthResult setting = new AuthResult();
        setting.SetKind(ResultCode2.None);
        var newSettings = setting;
        
        // Each optional key is copied only when present. Absent ones leave their field null.
        if (inputs.ContainsKey(StringResolver.ResolveString(-1973318505)))
        {
            newSettings.SetCode(inputs[StringResolver.ResolveString(-1973318505)]);
        }
        if (inputs.ContainsKey(StringResolver.ResolveString(-1973357361)))
        {
            newSettings.State = inputs[StringResolver.ResolveString(-1973357361)];
        }
        if (inputs.ContainsKey(StringResolver.ResolveString(-1973312953)))
        {
            newSettings.SetScope(inputs[StringResolver.ResolveString(-1973312953)]);
        }
        if (inputs.ContainsKey(StringResolver.ResolveString(-1973318614)))
        {
            newSettings.RedirectUri = inputs[StringResolver.ResolveString(-1973318614)];
        }
        else if (!string.IsNullOrEmpty(original) && original.StartsWith(StringResolver.ResolveString(-1973320809), StringComparison.OrdinalIgnoreCase))
        {
            // Without a redirect key, the whole original string serves as the redirect URI if it
            // starts with the resolved prefix, compared case-insensitively.
            newSettings.RedirectUri = original;
        }
        else
        {
            // Neither source supplied a redirect, so the partly filled result is dropped in favour
            // of an error result.
            return Create(ResultCode2.MissingParameters, StringResolver.ResolveString(-1973357719), StringResolver.ResolveString(-1973357811));
        }
        return newSettings;
    }

    internal static AuthResult Create(ResultCode2 errorcode)
    {
        // None is the success kind, so it is refused here.
        if (errorcode == ResultCode2.None)
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973357330));
        }
        AuthResult setting = new AuthResult();
        setting.SetKind(errorcode);
        var newSettings = setting;
        // Only these two kinds get preset texts. Any other kind leaves ErrorCode and
        // ErrorDescription null.
        if (errorcode == ResultCode2.MissingParameters)
        {
            newSettings.ErrorCode = StringResolver.ResolveString(-1973398653);
            newSettings.ErrorDescription = StringResolver.ResolveString(-1973321555);
        }
        else if (errorcode == ResultCode2.NoCamera)
        {
            newSettings.ErrorCode = StringResolver.ResolveString(-1973357440);
            newSettings.ErrorDescription = StringResolver.ResolveString(-1973357406);
        }
        return newSettings;
    }
    /// <summary>
    /// Unlike the single-argument overload, this one accepts any kind, None included, and takes
    /// both texts as given.
    /// </summary>
    public static AuthResult Create(ResultCode2 errorCode, string error, string descriptor)
    {
        AuthResult setting = new AuthResult();
        setting.SetKind(errorCode);
        var newSettings = setting;
        newSettings.ErrorCode = error;
        newSettings.ErrorDescription = descriptor;
        return newSettings;
    }

    public ResultCode2 GetKind()
    {
        return this.kind;
    }
    private void SetKind(ResultCode2 value)
    {
        this.kind = value;
    }
    [Configuration]
    public string RedirectUri
    {
        get { return this.redirectUri; }
        set { this.redirectUri = value; }
    }
    [Configuration]
    public string ErrorCode
    {
        get { return this.errorCode; }
        set { this.errorCode = value; }
    }
    [Configuration]
    public string ErrorDescription
    {
        get { return this.errorDescription; }
        set { this.errorDescription = value; }
    }
    [Configuration]
    public string State
    {
        get { return this.state; }
        set { this.state = value; }
    }
    public string GetScope()
    {
        return this.scope;
    }
    public void SetScope(string value)
    {
        this.scope = value;
    }
    public string GetCode()
    {
        return this.code;
    }
    public void SetCode(string value)
    {
        this.code = value;
    }

}
