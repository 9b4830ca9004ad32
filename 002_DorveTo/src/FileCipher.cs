using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;

internal static class FileCipher
{
	public static string DecryptFile(string text, SecureString passphrase, SecureString salt)
	{
		// Copied to locals and then handed to the overload that takes a ready-made cipher.
		string text2 = text;
		SecureString secureString = passphrase;
		SecureString secureString2 = salt;
		return DecryptFile(text2, CreateCipher(secureString, secureString2));
	}

	public static void EncryptFile(string text, string outputFilePath, SecureString passphrase, SecureString salt)
	{
		EncryptFile(text, outputFilePath, CreateCipher(passphrase, salt));
	}

	/// <summary>
	/// Reverses EncryptFile: the bytes are decrypted first and then decompressed, because
	/// compression was applied before encryption.
	/// </summary>
	public static string DecryptFile(string filePath, Rijndael rijndael)
	{
		FileInfo fileInfo = new FileInfo(filePath);
		using FileStream stream = fileInfo.OpenRead();
		using CryptoStream stream2 = new CryptoStream(stream, rijndael.CreateDecryptor(), CryptoStreamMode.Read);
		using GZipStream stream3 = new GZipStream(stream2, CompressionMode.Decompress);
		using StreamReader streamReader = new StreamReader(stream3);
		// StreamReader detects the UTF-8 byte order mark that StreamWriter writes, so the text
		// comes back without it.
		return streamReader.ReadToEnd();
	}

	/// <summary>
	/// Compress and encrypt the given text to a file.
	/// </summary>
	/// <param name="text">Text to encrypt and save.</param>
	/// <param name="outputFilePath">Path of file to save encrypted text to.</param>
	/// <param name="rijndael">Encryption key.</param>
	public static void EncryptFile(string text, string outputFilePath, Rijndael rijndael)
	{
		using Stream stream = new MemoryStream();
		// Encoding.UTF8 writes a byte order mark ahead of the text.
		StreamWriter streamWriter = new StreamWriter(stream, Encoding.UTF8);
		streamWriter.Write(text);
		streamWriter.Flush();
		// Rewinds the buffer so CopyTo reads from the start. Without this, nothing is written.
		stream.Position = 0L;
		using FileStream stream2 = File.Create(outputFilePath);
		using CryptoStream stream3 = new CryptoStream(stream2, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
		using GZipStream gZipStream = new GZipStream(stream3, CompressionMode.Compress);
		stream.CopyTo(gZipStream);
		// Closes the gzip stream first so its final compressed block reaches the crypto stream,
		// then the crypto stream so the final padded block reaches the file.
		gZipStream.Close();
		stream3.Close();
		stream2.Close();
	}

	/// <summary>
	/// Create an encryption key from a passphrase and a salt.
	/// </summary>
	/// <param name="passphrase">Pass phrase for encryption.</param>
	/// <param name="salt">Salt for encryption.</param>
	/// <returns>An encryption key that can be used to encrypt and decrypt text.</returns>
	public static Rijndael CreateCipher(SecureString passphrase, SecureString salt)
	{
		// The salt is read as ASCII, so any non-ASCII characters do not keep their own byte
		// values.
		byte[] bytes = Encoding.ASCII.GetBytes(SecureStringConverter.ToPlainText(salt));
		Rijndael rijndael = Rijndael.Create();
		Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(SecureStringConverter.ToPlainText(passphrase), bytes);
		// The key takes the first 32 derived bytes and the IV the next 16. Changing this order or
		// these sizes makes existing files unreadable.
		rijndael.Key = rfc2898DeriveBytes.GetBytes(32);
		rijndael.IV = rfc2898DeriveBytes.GetBytes(16);
		return rijndael;
	}
}
