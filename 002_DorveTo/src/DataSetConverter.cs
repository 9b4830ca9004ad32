/*
 * Writes a DataSet as a JSON object with one property per table, and DataTableJsonConverter writes
 * and reads each table's value. Reading creates the requested DataSet type. For each property name
 * it fills the table of that name if one exists, or else adds the table it reads.
 */
using System;
using Newtonsoft.Json;
using System.Data;
using JetBrains.Annotations;
using IJsonToken = Newtonsoft.Json.JsonToken;

[UsedImplicitly]
internal sealed class DataSetConverter : ValueSerializer
{
    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        // Any non-null value must be a DataSet or a derived type, or this cast throws.
        var set = (DataSet)value;

        // Table names go through the contract resolver when it is the default one; otherwise the
        // table's own name is written.
        var container = serializer.ContractResolver as Newtonsoft.Json.Serialization.DefaultContractResolver;

        var converter = new DataTableJsonConverter();

        writer.WriteStartObject();

        foreach (DataTable table in set.Tables)
        {
            writer.WritePropertyName(container?.GetResolvedPropertyName(table.TableName) ?? table.TableName);

            converter.WriteJson(writer, table, serializer);
        }

        writer.WriteEndObject();
    }

    public override object? ReadJson(JsonReader reader, Type type, object? value, JsonSerializer serializer)
    {
        if (reader.TokenType == IJsonToken.Null)
        {
            return null;
        }

        // A derived type is built through its parameterless constructor, so any tables it already
        // defines are found by name below and filled rather than added.
        DataSet target = type == typeof(DataSet) ? new DataSet() : (DataSet)Activator.CreateInstance(type);

        var converter = new DataTableJsonConverter();

        // Moves from StartObject to the first property name. An empty object leaves the reader on
        // EndObject and returns an empty set.
        reader.Read();

        while (reader.TokenType == IJsonToken.PropertyName)
        {
            DataTable? table = target.Tables[(string)reader.Value];
            var exist = table != null;

            table = (DataTable?)converter.ReadJson(reader, typeof(DataTable), table, serializer);

            if (exist == false)
            {
                target.Tables.Add(table);
            }

            // Advances to the next property name or to the closing EndObject, which ends the loop.
            reader.Read();
        }

        return target;
    }

    /// <summary>
    /// Accepts DataSet and every type derived from it.
    /// </summary>
    public override bool CanConvert(Type type) => typeof(DataSet).IsAssignableFrom(type);
}
