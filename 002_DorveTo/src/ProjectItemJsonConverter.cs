using System;
using Newtonsoft.Json;
using DorveTo.Core.Common.Domain.Project;

/// <summary>
/// Reads an item type of a project file, given by its name or by its number. Item types are written
/// as they are.
/// </summary>
internal sealed class ProjectItemJsonConverter : JsonConverter
{
    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => objectType == typeof(ProjectItemType) || objectType == typeof(ProjectItemType?);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        switch (reader.TokenType)
        {
            case JsonToken.Null:
                return objectType == typeof(ProjectItemType?) ? null : (object)default(ProjectItemType);
            case JsonToken.String:
                return (ProjectItemType)Enum.Parse(typeof(ProjectItemType), (string)reader.Value, true);
            case JsonToken.Integer:
                return (ProjectItemType)Convert.ToInt32(reader.Value);
            default:
                throw new JsonSerializationException(string.Format("Unexpected {0} for a project item type.", reader.TokenType));
        }
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }
}
