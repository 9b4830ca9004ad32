/*
 * Supplies a CngProvider from the System.Security.Cryptography API.
 */
using System.Security.Cryptography;

internal interface ICryptoProviderSource
{
    CngProvider GetCryptoProvider();
}
