/*
 * Read-only Json.NET converter base: for types assignable to T0, it asks the subclass for an
 * instance through CreateObject, fills it with serializer.Populate, and returns null for a JSON
 * null token.
 */
using System;
using Newtonsoft.Json;

internal abstract class TypedJsonConverter<T0> : ValueSerializer
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // Writing is never supported; CanWrite returns false for the same reason.
        throw new NotSupportedException(StringResolver.ResolveString(-1973363477));
    }

    public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType is JsonToken.Null)
        {
            return null;
        }

        var x = this.CreateObject(objectType);
        if (x is null)
        {
            // A null from CreateObject is reported as an ApiException before Populate runs.
            throw new ApiException(StringResolver.ResolveString(-1973363534));
        }

        serializer.Populate(reader, x);

        return x;
    }

    /// <summary>
    /// Subclasses and implementers of T0 are accepted as well as T0 itself.
    /// </summary>
    public override bool CanConvert(System.Type objectType) => typeof(T0).IsAssignableFrom(objectType);

    public override bool CanWrite() => false;

    public abstract T0 CreateObject(Type objectType);
}
