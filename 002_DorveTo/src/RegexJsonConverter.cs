/*
 * Converts Regex values to and from JSON with Newtonsoft.Json. On write, null becomes JSON null; a
 * BSON writer gets a native BSON regex with an option-letter string; any other writer gets an
 * object with a pattern property and an options property, named through the contract resolver. On
 * read, an object is parsed property by property, a string must have the form /pattern/flags, null
 * gives null, and any other token throws. CanConvert accepts only the Regex type.
 */
#nullable enable
using System;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using JsonToken = Newtonsoft.Json.JsonToken;

internal sealed partial class RegexJsonConverter : ValueSerializer
{
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        // The cast assumes the value is a Regex and throws for any other type.
        var regex = (Regex)value;

        var regexWriter = writer as Newtonsoft.Json.Bson.BsonWriter;
        if (regexWriter != null)
        {
            WriteRegex(regexWriter, regex);
            return;
        }

        WriteRegexObject(writer, regex, serializer);
    }

    /// <summary>
    /// True only when every bit of flag is also set in options.
    /// </summary>
    private bool HasFlag(RegexOptions options, RegexOptions flag) => (options & flag) == flag;

    private void WriteRegex(Newtonsoft.Json.Bson.BsonWriter writer, Regex regex)
    {
        // Starts as null; concatenating onto a null string treats it as empty, so the letters
        // build up in the order they are checked.
        string? options = null;

        if (HasFlag(regex.Options, RegexOptions.IgnoreCase))
            options += StringResolver.ResolveString(-1973366741);

        if (HasFlag(regex.Options, RegexOptions.Multiline))
            options += StringResolver.ResolveString(-1973308313);

        if (HasFlag(regex.Options, RegexOptions.Singleline))
            options += StringResolver.ResolveString(-1973362664);

        // This piece is appended unconditionally, between the Singleline and ExplicitCapture
        // checks.
        options += StringResolver.ResolveString(-1973308305);

        if (HasFlag(regex.Options, RegexOptions.ExplicitCapture))
            options += StringResolver.ResolveString(-1973366733);

        writer.WriteRegex(regex.ToString(), options);
    }

    private void WriteRegexObject(JsonWriter writer, Regex regex, JsonSerializer serializer)
    {
        // For any other resolver type this is null, and the property names are written unchanged.
        var resolver = serializer.ContractResolver as Newtonsoft.Json.Serialization.DefaultContractResolver;

        writer.WriteStartObject();
        // Property names go through the contract resolver when it is the default one, so naming
        // rules also apply here.
        writer.WritePropertyName(resolver != null
            ? resolver.GetResolvedPropertyName(StringResolver.ResolveString(-1973366725))
            : StringResolver.ResolveString(-1973366725));
        writer.WriteValue(regex.ToString());
        writer.WritePropertyName(resolver != null
            ? resolver.GetResolvedPropertyName(StringResolver.ResolveString(-1973366323))
            : StringResolver.ResolveString(-1973366323));
        // Writing the options through the serializer makes their form follow its enum settings;
        // ReadRegexObject reads them back through the serializer in the same way.
        serializer.Serialize(writer, regex.Options);
        writer.WriteEndObject();
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        switch (reader.TokenType)
        {
            case JsonToken.StartObject:
                return ReadRegexObject(reader, serializer);
            case JsonToken.String:
                return ReadRegexString(reader);
            case JsonToken.Null:
                return null;
            default:
                throw ApiException.Create(reader, StringResolver.ResolveString(-1973366305));
        }
    }

    private object ReadRegexString(JsonReader reader)
    {
        var value = (string)reader.Value;

        // Example: for "/ab+c/i" the last slash is at index 5, so the pattern is Substring(1, 4) =
        // "ab+c" and the flag text "i" goes to RegexOptionParser.
        if (value.Length > 0 && value[0] == '/')
        {
            var index = value.LastIndexOf('/');
            // A string whose only slash is the leading one, such as "/abc", gives index 0 and
            // falls through to the throw, as does any string that does not start with '/'.
            if (index > 0)
            {
                var pattern = value.Substring(1, index - 1);
                var options = RegexOptionParser.GetRegexOptions(value.Substring(index + 1));
                return new Regex(pattern, options);
            }
        }

        throw ApiException.Create(reader, StringResolver.ResolveString(-1973366398));
    }

    /// <summary>
    /// Reads the object form that WriteRegexObject writes: the pattern and the options, in either
    /// order; the names match whatever case the contract resolver gave them.
    /// </summary>
    private Regex ReadRegexObject(JsonReader reader, JsonSerializer serializer)
    {
        string? pattern = null;
        RegexOptions? options = null;

        // Tokens are read until the object's closing brace; input that ends first reaches the
        // throw after the loop.
        while (reader.Read())
        {
            switch (reader.TokenType)
            {
                case JsonToken.PropertyName:
                    var name = reader.Value!.ToString();
                    // Moves the reader onto the property's value before that value is inspected.
                    reader.ReadAndAssert();
                    if (string.Equals(name, StringResolver.ResolveString(-1973366725), StringComparison.OrdinalIgnoreCase))
                    {
                        // The cast throws if the value is neither a string nor null.
                        pattern = (string?)reader.Value;
                    }
                    else if (string.Equals(name, StringResolver.ResolveString(-1973366323), StringComparison.OrdinalIgnoreCase))
                    {
                        options = serializer.Deserialize<RegexOptions>(reader);
                    }
                    else
                    {
                        // Unknown properties are skipped, including any nested value, so extra
                        // data does not stop the read.
                        reader.Skip();
                    }
                    break;
                case JsonToken.Comment:
                    break;
                case JsonToken.EndObject:
                    // An object without a pattern is rejected, even if it has options.
                    if (pattern == null)
                    {
                        throw ApiException.Create(reader, "No pattern found when reading a Regex.");
                    }
                    // Missing options default to None; if a property appears twice, the last value
                    // wins.
                    return new Regex(pattern, options ?? RegexOptions.None);
            }
        }

        throw ApiException.Create(reader, "Unexpected end when reading a Regex.");
    }

    /// <summary>
    /// The name comparison runs first, and only a type with a matching name reaches IsRegex for the
    /// exact type check, so a type that merely shares the name is still rejected.
    /// </summary>
    public override bool CanConvert(Type objectType) =>
        objectType.Name == StringResolver.ResolveString(-1973366505) && IsRegex(objectType);

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool IsRegex(Type objectType) => objectType == typeof(Regex);
}
