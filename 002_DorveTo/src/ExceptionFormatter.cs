using System;
using System.Globalization;

/// <summary>
/// The log lines of the sign-in steps: a broker failure, the redirect address checked against the
/// expected one, and the count of account names.
/// </summary>
internal static class ExceptionFormatter
{
    public static string Format(Exception exception) => exception?.ToString() ?? string.Empty;

    public static string Format(Uri redirectUri, Uri expectedUri) =>
        string.Format(CultureInfo.InvariantCulture, "Redirect URI: {0}; expected URI: {1}", redirectUri, expectedUri);

    public static string Format(int count) => count.ToString(CultureInfo.InvariantCulture);
}
