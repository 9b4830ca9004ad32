/*
 * Signs text content with a certificate's CNG private key. The request carries the identifier, the
 * content and the certificate's raw data as Base64, and the signature covers the content's UTF-8
 * bytes.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

internal sealed class CngCertificateSigner : SignerBase
{
    protected override SignatureRequest BuildSignatureRequest(string identifier, string content, X509Certificate2 certificate)
    {
        return new SignatureRequest(identifier, content, Convert.ToBase64String(certificate.GetRawCertData()));
    }

    protected override byte[] ComputeCngSignature(SignatureRequest request, X509Certificate2 certificate)
    {
        CngKey key = CngKeyFactory.GetPrivateKey(certificate);
        // The signer is disposed when signing ends, but the key returned by the factory is not
        // disposed here.
        using (CngSigner signer = new CngSigner(key))
        {
            // The hash algorithm must be set before SignData so that the signature is made over a
            // SHA-256 digest.
            signer.SetHashAlgorithm(CngAlgorithm.Sha256);
            return signer.SignData(StringExtensions.ToUtf8Bytes(request.GetContent()));
        }
    }
}
