/*
 * Signs a string's UTF-8 bytes with the certificate's RSA private key, using SHA-256 and PKCS#1
 * v1.5 padding, and caches each key by thumbprint in a static dictionary so repeat calls for the
 * same certificate skip loading it.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

internal static class CertificateSigner {

    // private key cache keyed off certificate thumbprint
    private static readonly ConcurrentDictionary<string, RSA> cachedKeys = new ConcurrentDictionary<string, RSA>();

    // max allowable number of entries, the cache is cleared if exceeded
    private static readonly int maxCount = 1000;

    public static byte[] SignPayload(string dataString, X509Certificate2 certificate) {

        RSA key;
        
        if (!cachedKeys.TryGetValue(certificate.Thumbprint, out key)) {
            // At 1000 entries a cache miss empties the whole cache, so every key is reloaded on
            // its next use.
            if (cachedKeys.Count >= maxCount) {
                cachedKeys.Clear();
            }
            key = certificate.GetRSAPrivateKey();
        }

        byte[] result = key.SignData(Encoding.UTF8.GetBytes(dataString), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

        // The key is stored only after signing succeeds.
        cachedKeys[certificate.Thumbprint] = key;

        return result;
    }
}
