/*
 * Abstract contract for a JSON value converter built on Newtonsoft's reader, writer and
 * serializer. Subclasses implement WriteJson, ReadJson and CanConvert, while CanRead and CanWrite
 * default to true and can be overridden to turn off one direction.
 */
using System;
using Newtonsoft.Json;

internal abstract class ValueSerializer
{
    public abstract void
        WriteJson(
            JsonWriter writer,
            object value,
            JsonSerializer serializer);

    public abstract object
        ReadJson(
            JsonReader reader,
            Type type,
            object value,
            JsonSerializer serializer);

    public abstract bool
        CanConvert(
            Type type);

    public virtual bool
        CanRead()
    {
        return
            true;
    }

    public virtual bool
        CanWrite()
    {
        return
            true;
    }
}
