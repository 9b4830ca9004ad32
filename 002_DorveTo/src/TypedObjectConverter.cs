using System;
using Newtonsoft.Json;
using System.Globalization;

internal sealed class TypedObjectConverter : ValueSerializer
{
    private static ConstructorInvoker invoker;

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        EnsureInvoker(value.GetType());
        Newtonsoft.Json.Serialization.DefaultContractResolver resolver = serializer.ContractResolver as Newtonsoft.Json.Serialization.DefaultContractResolver;
        string name = (string)invoker.GetValue(value, StringResolver.ResolveString(-1973363074));
        object content = invoker.GetValue(value, StringResolver.ResolveString(-1973303981));
        Type contentType = content != null ? content.GetType() : null;

        writer.WriteStartObject();
        writer.WritePropertyName(resolver != null ? resolver.GetResolvedPropertyName(StringResolver.ResolveString(-1973363074)) : StringResolver.ResolveString(-1973363074));
        writer.WriteValue(name);
        writer.WritePropertyName(resolver != null ? resolver.GetResolvedPropertyName(StringResolver.ResolveString(-1973363196)) : StringResolver.ResolveString(-1973363196));
        writer.WriteValue(contentType != null ? contentType.FullName : null);
        writer.WritePropertyName(resolver != null ? resolver.GetResolvedPropertyName(StringResolver.ResolveString(-1973303981)) : StringResolver.ResolveString(-1973303981));
        if (contentType != null)
        {
            string text;
            if (TypeNameResolver.TryConvertToString(content, contentType, out text))
            {
                writer.WriteValue(text);
            }
            else
            {
                writer.WriteValue(content);
            }
        }
        else
        {
            writer.WriteNull();
        }

        writer.WriteEndObject();
    }

    private static void ReadExpectedProperty(JsonReader reader, string propertyName)
    {
        reader.Read();
        if (reader.TokenType != Newtonsoft.Json.JsonToken.PropertyName
            || !string.Equals(reader.Value.ToString(), propertyName, StringComparison.OrdinalIgnoreCase))
        {
            throw new ApiException(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973363189), CultureInfo.InvariantCulture, propertyName));
        }
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        EnsureInvoker(objectType);
        object result = invoker.GetCreator().Invoke(Array.Empty<object>());

        ReadExpectedProperty(reader, StringResolver.ResolveString(-1973363074));
        reader.Read();
        invoker.SetValue(result, StringResolver.ResolveString(-1973363074), reader.Value.ToString());

        ReadExpectedProperty(reader, StringResolver.ResolveString(-1973363196));
        reader.Read();
        Type contentType = Type.GetType(reader.Value.ToString());

        ReadExpectedProperty(reader, StringResolver.ResolveString(-1973303981));
        reader.Read();
        invoker.SetValue(result, StringResolver.ResolveString(-1973303981), serializer.Deserialize(reader, contentType));

        reader.Read();
        return result;
    }

    private static void EnsureInvoker(Type type)
    {
        if (invoker == null)
        {
            invoker = ConstructorInvoker.Create(type, new string[]
            {
                StringResolver.ResolveString(-1973363074),
                StringResolver.ResolveString(-1973303981)
            });
        }
    }

    public override bool CanConvert(Type objectType)
    {
        return ReflectionExtensions.FindTypeInHierarchy(objectType, StringResolver.ResolveString(-1973363145), false);
    }
}
