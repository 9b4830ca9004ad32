using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Hashes text as the SHA-256 of its UTF-8 bytes, written in URL-safe base64 without padding.
/// </summary>
internal sealed class Sha256HashProvider : IHashProvider2
{
    public string ComputeHash(string value)
    {
        using (SHA256 sha = SHA256.Create())
        {
            return Base64Url.EncodeBase64Url(sha.ComputeHash(Encoding.UTF8.GetBytes(value)));
        }
    }
}
