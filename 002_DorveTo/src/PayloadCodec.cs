using System;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// The encoding of the coordinate-system catalogue file: CoordinateSystemCatalog2 writes the
/// catalogue's JSON through Encode and reads it back through Decode (UTF-8, gzip, Base64).
/// </summary>
internal static class PayloadCodec
{
    public static string Encode(string text)
    {
        using (var buffer = new MemoryStream())
        {
            using (var zip = new GZipStream(buffer, CompressionMode.Compress))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                zip.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(buffer.ToArray());
        }
    }

    public static string Decode(string encoded)
    {
        using (var zip = new GZipStream(new MemoryStream(Convert.FromBase64String(encoded)), CompressionMode.Decompress))
        using (var reader = new StreamReader(zip, Encoding.UTF8))
        {
            return reader.ReadToEnd();
        }
    }
}
