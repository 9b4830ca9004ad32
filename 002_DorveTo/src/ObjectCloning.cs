/*
 * Deep-copies an object by writing it to memory with DataContractSerializer and reading it back.
 * Using the runtime type keeps derived members, and PreserveObjectReferences keeps shared
 * references and cycles.
 */
using System.IO;
using System.Runtime.Serialization;

internal static class ObjectCloning
{
    public static T DeepClone<T>(this T source)
    {
        var type = source == null ? typeof(T) : source.GetType();

        using (var stream = new MemoryStream())
        {
            var serializer = new DataContractSerializer(type, new DataContractSerializerSettings { PreserveObjectReferences = true });
            serializer.WriteObject(stream, source);
            stream.Position = 0L;
            return (T)serializer.ReadObject(stream);
        }
    }
}
