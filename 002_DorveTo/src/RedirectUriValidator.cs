/*
 * Checks redirect URIs and rejects them with MSAL client exceptions or an ArgumentException.
 * ValidateRedirectUri checks for null, fragments and the scheme. ValidateRedirectAuthority accepts
 * one of two forms tied to an app id and logs which one matched.
 */
using System;
using System.Globalization;
using Microsoft.Identity.Client;

internal sealed class RedirectUriValidator
{
  public static void ValidateRedirectUri(Uri url, bool allowFragment)
  {
    if (url == null)
    {
      throw new MsalClientException(MsalError.NoRedirectUri, "url is null");
    }

    // Any URL that has a fragment is rejected here, unless allowFragment is true.
    if (!allowFragment && !string.IsNullOrWhiteSpace(url.Fragment))
    {
      throw new ArgumentException("Urls cannot have fragments unless called with allowFragment == true", nameof(url));
    }

    if (!allowFragment)
    {
      {
        if (Uri.UriSchemeHttp.Equals(url.Scheme, StringComparison.OrdinalIgnoreCase))
        {
          throw new MsalClientException(
            MsalError.NonHttpsRedirectNotSupported,
            string.Format(CultureInfo.InvariantCulture, "A redirect URI with the {0} scheme is not supported; use https.", Uri.UriSchemeHttp));
        }
      }
    }
  }

  public static void ValidateRedirectAuthority(Uri redirectUri, string expectedAuthority_APP_ID, ILogger2 checker)
  {
    const string baseUriForAndroidBroker = "msauth://com.microsoft.outlook/";
    // Trailing slashes are trimmed first, so the broker base plus app id matches with or without a
    // final '/'. This comparison is case-sensitive.
    if (string.Equals(baseUriForAndroidBroker + expectedAuthority_APP_ID, redirectUri.OriginalString.TrimEnd('/'), StringComparison.Ordinal))
    {
      checker.Info("Android broker redirect URI format");
      return;
    }

    if (redirectUri.Authority.Equals(expectedAuthority_APP_ID, StringComparison.OrdinalIgnoreCase))
    {
      checker.Info("Authority format (<app-id>)");
      return;
    }

    throw new MsalClientException(
      MsalError.RedirectUriValidationFailed,
      "Redirect URI was expected to start with '" + baseUriForAndroidBroker + expectedAuthority_APP_ID + "/' or end with '" + expectedAuthority_APP_ID + "'.");
  }
}
