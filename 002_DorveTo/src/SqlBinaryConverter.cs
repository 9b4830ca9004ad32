using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;

/// <summary>
/// JSON converter writing SqlBinary and one further type, matched by name, as byte data.
/// </summary>
internal sealed class SqlBinaryConverter : ValueSerializer
{
    /// <summary>
    /// Cached once for the first matching type; later calls reuse it.
    /// </summary>
    private static ConstructorInvoker reflectionObject;

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        byte[] data = GetByteArray(value);
        writer.WriteValue(data);
    }

    private byte[] GetByteArray(object value)
    {
        // Matched by full name rather than type, so no compile-time reference to that type is
        // needed.
        if (value.GetType().FullName == StringResolver.ResolveString(-1973364125))
        {
            EnsureReflectionObject(value.GetType());
            return (byte[])reflectionObject.GetValue(value, StringResolver.ResolveString(-1973364219));
        }

        if (value is SqlBinary binary)
        {
            return binary.Value;
        }

        throw new ApiException(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973364201), CultureInfo.InvariantCulture, value.GetType()));
    }

    private static void EnsureReflectionObject(Type type)
    {
        if (reflectionObject == null)
        {
            reflectionObject = ConstructorInvoker.Create(type, type.GetConstructor(new[] { typeof(byte[]) }), new[] { StringResolver.ResolveString(-1973364219) });
        }
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == Newtonsoft.Json.JsonToken.Null)
        {
            if (!JsonTypeHelper.IsNullableType(objectType))
            {
                throw ApiException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973363776), CultureInfo.InvariantCulture, objectType));
            }
            return null;
        }

        byte[] data;
        if (reader.TokenType == Newtonsoft.Json.JsonToken.StartArray)
        {
            data = ReadByteArray(reader);
        }
        else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
        {
            // Strings are read as Base64, the form the writer uses for byte arrays.
            data = Convert.FromBase64String(reader.Value.ToString());
        }
        else
        {
            throw ApiException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973363736), CultureInfo.InvariantCulture, reader.TokenType));
        }

        // Nullable wrappers are unwrapped so a SqlBinary? target yields a SqlBinary.
        Type type = JsonTypeHelper.IsNullableType(objectType) ? Nullable.GetUnderlyingType(objectType) : objectType;

        if (type.FullName == StringResolver.ResolveString(-1973364125))
        {
            EnsureReflectionObject(type);
            return reflectionObject.GetCreator().Invoke(new object[] { data });
        }

        if (type == typeof(SqlBinary))
        {
            return new SqlBinary(data);
        }

        throw ApiException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973363781), CultureInfo.InvariantCulture, objectType));
    }

    private byte[] ReadByteArray(JsonReader reader)
    {
        var bytes = new List<byte>();
        while (reader.Read())
        {
            switch (reader.TokenType)
            {
                case Newtonsoft.Json.JsonToken.Comment:
                    break;
                case Newtonsoft.Json.JsonToken.Integer:
                    // Values outside 0 to 255 make Convert.ToByte throw an OverflowException.
                    bytes.Add(Convert.ToByte(reader.Value, CultureInfo.InvariantCulture));
                    break;
                case Newtonsoft.Json.JsonToken.EndArray:
                    return bytes.ToArray();
                default:
                    throw ApiException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973363851), CultureInfo.InvariantCulture, reader.TokenType));
            }
        }

        // Reached when input ends before the closing bracket.
        throw ApiException.Create(reader, StringResolver.ResolveString(-1973363932));
    }

    public override bool CanConvert(Type objectType)
    {
        if (objectType.FullName == StringResolver.ResolveString(-1973364125))
        {
            return true;
        }

        return objectType == typeof(SqlBinary) || objectType == typeof(SqlBinary?);
    }
}
