using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// Reads a colour of a project file: as the program writes it (Red, Green, Blue, Alpha) or with the
/// short channel names A, R, G and B. A missing alpha channel reads as opaque. Colours are written
/// as they are.
/// </summary>
internal sealed class ColorJsonConverter : JsonConverter
{
    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => objectType == typeof(Color) || objectType == typeof(Color?);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return objectType == typeof(Color?) ? null : (object)default(Color);
        }

        var channels = JObject.Load(reader);
        var red = ReadChannel(channels, "Red", "R", 0);
        var green = ReadChannel(channels, "Green", "G", 0);
        var blue = ReadChannel(channels, "Blue", "B", 0);
        var alpha = ReadChannel(channels, "Alpha", "A", 255);

        return Color.FromArgb(alpha, red, green, blue);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    private static byte ReadChannel(JObject channels, string name, string shortName, byte missing)
    {
        var token = channels[name] ?? channels[shortName];

        return token == null ? missing : token.Value<byte>();
    }
}
