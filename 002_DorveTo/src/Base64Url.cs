/*
 * Converts text and byte arrays to and from the URL-safe base64 alphabet, where '-' and '_' stand
 * for '+' and '/' and trailing '=' padding is dropped. Encoding strips the padding from standard
 * base64; decoding maps the alphabet back, restores the padding from the length remainder, then
 * decodes.
 */
using System;
using System.Text;

internal static class Base64Url
{
    private static readonly Encoding Utf8 = Encoding.UTF8;

    private static readonly string Padding = new('=', 2);

    public static string? EncodeUtf8(string? text)
    {
        return text == null ? null : EncodeBase64Url(Utf8.GetBytes(text));
    }

    public static string DecodeBase64Url(string text)
    {
        return QueryStringParser.DecodeBytes(ToPaddedBase64Bytes(text));
    }

    public static byte[] ToPaddedBase64Bytes(string value)
    {
        string output = value;

        output = output.Replace('-', '+');
        output = output.Replace('_', '/');

        // A remainder of 1 can't come from base64 and throws. A remainder of 2 needs two pad
        // characters, so 'QQ' becomes 'QQ=='. A remainder of 3 appends the resolved suffix.
        switch (output.Length % 4)
        {
            default:
                throw new ArgumentException(StringResolver.ResolveString(-1973357046), StringResolver.ResolveString(-1973357014));

            case 0:
                break;

            case 2:
                output += Padding;
                break;

            case 3:
                output += StringResolver.ResolveString(-1973357054);
                break;
        }

        return Convert.FromBase64String(output);
    }

    internal static string? EncodeBase64Url(byte[]? input)
    {
        if (input == null)
        {
            return null;
        }

        // Splitting on '=' keeps only the text before any padding, so 'QQ==' gives 'QQ'.
        string encoded = Convert.ToBase64String(input).Split('=')[0];
        encoded = encoded.Replace('+', '-');
        encoded = encoded.Replace('/', '_');

        return encoded;
    }
}
