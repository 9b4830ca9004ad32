/*
 * Builds a header from an access token and claims from a user name and password. DescribeKeys
 * turns each into JSON, then UTF-8 bytes, then Base64Url text, and places both into a format
 * string, header first.
 */
using System.Globalization;

internal sealed class SignatureRequest
{
    private readonly JwtHeader header;
    private readonly TokenClaims claims;

    public SignatureRequest(string username, string password, string basicAccessToken)
    {
        header = new JwtHeader(basicAccessToken);
        claims = new TokenClaims(username, password);
    }

    public string DescribeKeys() => string.Format(CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973319915), 
        Base64Url.EncodeBase64Url(StringExtensions.ToUtf8Bytes(JsonHelper.Serialize(header))), Base64Url.EncodeBase64Url(StringExtensions.ToUtf8Bytes(JsonHelper.Serialize(claims))));
}
