using System.IO;
using System.Text;

internal static class JsonHelper {
    internal static string Serialize<T>(T value) {
        return Newtonsoft.Json.JsonConvert.SerializeObject(value);
    }

    /// <summary>
    /// Null or empty input returns default(T) rather than throwing; the bytes are read as UTF-8.
    /// </summary>
    internal static T Deserialize<T>(byte[] data) {
        if (data == null || data.Length == 0)
            return default(T);

        using (var stream = new MemoryStream(data))
        using (var reader = new StreamReader(stream, Encoding.UTF8)) {
            return (T)Newtonsoft.Json.JsonSerializer.CreateDefault().Deserialize(reader, typeof(T));
        }
    }
}
