/*
 * Encrypts and decrypts files with a Rijndael cipher that FileCipher builds from a key and an
 * initialization vector. Both values are read as SecureString from the resource reader.
 */
using System.Security;
using System.Security.Cryptography;

internal static class SecretCipher
{
    public static void EncryptFile(string source, string destination)
    {
        // Each call builds a new cipher, so the key and vector are read from resources again every
        // time.
        var cipher = CreateCipher();
        FileCipher.EncryptFile(source, destination, cipher);
    }

    public static string DecryptText(string path)
    {
        var cipher = CreateCipher();
        return FileCipher.DecryptFile(path, cipher);
    }

    private static Rijndael CreateCipher()
    {
        return FileCipher.CreateCipher(GetKey(), GetInitializationVector());
    }

    private static SecureString GetKey()
    {
        // The cast throws InvalidCastException if the reader returns anything other than a
        // SecureString.
        return (SecureString)ResourceLoader.CreateReader().ufa(ResourceLoader.GetResourceStream(), "", null);
    }

    private static SecureString GetInitializationVector()
    {
        return (SecureString)ResourceLoader.CreateReader().ufa(ResourceLoader.GetResourceStream(), "", null);
    }
}
