/// <summary>
/// Compress gzips the UTF-8 bytes of the text, and Decompress reverses it.
/// </summary>
static class TextCodec {
  public static byte[] Compress(string v) {
    using (var source = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(v))) {
      using (var ms = new System.IO.MemoryStream()) {
        // The gzip stream must be disposed before ToArray so its trailer reaches ms. Otherwise the
        // bytes end early.
        using (var gzipStream = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress)) {
          CopyStream(source, gzipStream);
        }
        return ms.ToArray();
      }
    }
  }

  public static string Decompress(byte[] v) {
    using (var source = new System.IO.MemoryStream(v)) {
      using (var ms = new System.IO.MemoryStream()) {
        using (var gzipStream = new System.IO.Compression.GZipStream(source, System.IO.Compression.CompressionMode.Decompress)) {
          CopyStream(gzipStream, ms);
        }
        return System.Text.Encoding.UTF8.GetString(ms.ToArray());
      }
    }
  }

  public static string EncryptString(string input, string password, string salt) {
    System.Security.Cryptography.Rijndael rijndaelCSP = System.Security.Cryptography.Rijndael.Create();
    var jsonSalt = System.Text.Encoding.ASCII.GetBytes(salt);
    var rfc2898DeriveBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(password, jsonSalt);

    // Key takes the first 32 derived bytes and the IV the next 16. DecryptString draws them in the
    // same order, so swapping these two calls makes existing text undecryptable.
    rijndaelCSP.Key = rfc2898DeriveBytes.GetBytes(32);
    rijndaelCSP.IV = rfc2898DeriveBytes.GetBytes(16);

    using (System.IO.Stream source = new System.IO.MemoryStream()) {
      var strWriter = new System.IO.StreamWriter(source, System.Text.Encoding.UTF8);
      strWriter.Write(input);
      strWriter.Flush();

      source.Position = 0;

      System.IO.MemoryStream ms;
      using (ms = new System.IO.MemoryStream()) {
        using (var csEncrypt = new System.Security.Cryptography.CryptoStream(ms, rijndaelCSP.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write)) {
          using (var gzipStream = new System.IO.Compression.GZipStream(csEncrypt, System.IO.Compression.CompressionMode.Compress)) {
            source.CopyTo(gzipStream);

            // Closing gzip and then the cipher stream pushes the last compressed block and the
            // final padded block into ms before it is read. ToArray still works on a closed
            // MemoryStream.
            gzipStream.Close();
            csEncrypt.Close();
            ms.Close();
          }
        }
      }

      // Result is Base64 of the cipher text of the gzipped UTF-8 input.
      return System.Convert.ToBase64String(ms.ToArray());
    }
  }

  public static string DecryptString(string input, string password, string salt) {
    System.Security.Cryptography.Rijndael rijndaelCSP = System.Security.Cryptography.Rijndael.Create();
    var jsonSalt = System.Text.Encoding.ASCII.GetBytes(salt);
    var rfc2898DeriveBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(password, jsonSalt);

    rijndaelCSP.Key = rfc2898DeriveBytes.GetBytes(32);
    rijndaelCSP.IV = rfc2898DeriveBytes.GetBytes(16);

    // Undoes EncryptString in reverse: Base64, then decrypt, then gunzip. A wrong password or salt
    // normally fails on padding or on the gzip header.
    using (var ms = new System.IO.MemoryStream(System.Convert.FromBase64String(input))) {
      using (var csDecrypt = new System.Security.Cryptography.CryptoStream(ms, rijndaelCSP.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Read)) {
        using (var gzipStream = new System.IO.Compression.GZipStream(csDecrypt, System.IO.Compression.CompressionMode.Decompress)) {
          using (var strWriter = new System.IO.StreamReader(gzipStream)) {
            return strWriter.ReadToEnd();
          }
        }
      }
    }
  }

  private static void CopyStream(System.IO.Stream source, System.IO.Stream destination) {
    byte[] buffer = new byte[4096];
    int read;
    // Read returns 0 only at end of stream, and short reads are copied as they come.
    while ((read = source.Read(buffer, 0, buffer.Length)) != 0) {
      destination.Write(buffer, 0, read);
    }
  }
}

static class JsonHelper2 {
  public static T Deserialize<T>(string json) {
    return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
  }

  public static string Serialize(object target) {
    return Newtonsoft.Json.JsonConvert.SerializeObject(target);
  }
}
