/*
 * Converts DataTable values to and from JSON as an array holding one object per row, with each
 * property keyed by column name. WriteJson walks the rows and columns in order. ReadJson checks
 * the opening token and then calls ReadRow once per row object. ReadRow adds any column it has not
 * seen yet, typing it from its first value through GetColumnDataType. It recurses for columns
 * whose values are arrays of objects, and these become nested tables. All of these methods share
 * one reader and advance it token by token.
 */
using System;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using JsonToken = Newtonsoft.Json.JsonToken;

internal sealed class DataTableJsonConverter : ValueSerializer
{
	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		if (value == null)
		{
			writer.WriteNull();
			return;
		}

		DataTable table = (DataTable)value;
		// Column names go through the resolver's naming rules only when it is a
		// DefaultContractResolver; any other resolver leaves them as written.
		Newtonsoft.Json.Serialization.DefaultContractResolver resolver = serializer.ContractResolver as Newtonsoft.Json.Serialization.DefaultContractResolver;
		writer.WriteStartArray();
		foreach (DataRow row in table.Rows)
		{
			writer.WriteStartObject();
			foreach (DataColumn column in row.Table.Columns)
			{
				object columnValue = row[column];
				// With NullValueHandling.Ignore, null and DBNull cells are left out of the row
				// object; otherwise every column is written, so a row with two null cells still
				// has both properties.
				if (serializer.NullValueHandling != NullValueHandling.Ignore || (columnValue != null && columnValue != DBNull.Value))
				{
					writer.WritePropertyName(resolver != null ? resolver.GetResolvedPropertyName(column.ColumnName) : column.ColumnName);
					serializer.Serialize(writer, columnValue);
				}
			}
			writer.WriteEndObject();
		}
		writer.WriteEndArray();
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		if (reader.TokenType == JsonToken.Null)
		{
			return null;
		}

		DataTable table = existingValue as DataTable;
		if (table == null)
		{
			// Subclasses accepted by CanConvert are built through Activator.CreateInstance, which
			// needs a public parameterless constructor.
			table = objectType == typeof(DataTable) ? new DataTable() : (DataTable)Activator.CreateInstance(objectType);
		}

		// The reader may stand on a property name; that name becomes the table name, and a null
		// value after it yields an empty table with only that name.
		if (reader.TokenType == JsonToken.PropertyName)
		{
			table.TableName = (string)reader.Value;
			reader.ReadAndAssert();
			if (reader.TokenType == JsonToken.Null)
			{
				return table;
			}
		}

		if (reader.TokenType != JsonToken.StartArray)
		{
			throw ApiException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973363637), CultureInfo.InvariantCulture, reader.TokenType));
		}

		// Steps onto the first row's StartObject; after each row the extra read moves past its
		// EndObject, so an empty array returns a table with no rows.
		reader.ReadAndAssert();
		while (reader.TokenType != JsonToken.EndArray)
		{
			ReadRow(reader, table, serializer);
			reader.ReadAndAssert();
		}
		return table;
	}

	private static void ReadRow(JsonReader reader, DataTable table, JsonSerializer serializer)
	{
		// Entered on a StartObject; the first read moves to the first property name or, for an
		// empty object, to EndObject, which still adds an empty row.
		DataRow row = table.NewRow();
		reader.ReadAndAssert();
		while (reader.TokenType == JsonToken.PropertyName)
		{
			string columnName = (string)reader.Value;
			reader.ReadAndAssert();
			DataColumn column = table.Columns[columnName];
			if (column == null)
			{
				// A new column takes its type from this first value, so later rows must fit it;
				// for an array value this call also advances the reader into the array.
				Type columnType = GetColumnDataType(reader);
				column = new DataColumn(columnName, columnType);
				table.Columns.Add(column);
			}

			if (column.DataType == typeof(DataTable))
			{
				// When GetColumnDataType has just created the column, the reader is already inside
				// the array, so only an existing column needs this step.
				if (reader.TokenType == JsonToken.StartArray)
				{
					reader.ReadAndAssert();
				}
				DataTable nestedTable = new DataTable();
				while (reader.TokenType != JsonToken.EndArray)
				{
					ReadRow(reader, nestedTable, serializer);
					reader.ReadAndAssert();
				}
				row[columnName] = nestedTable;
			}
			else if (column.DataType.IsArray && column.DataType != typeof(byte[]))
			{
				if (reader.TokenType == JsonToken.StartArray)
				{
					reader.ReadAndAssert();
				}
				List<object> items = new List<object>();
				while (reader.TokenType != JsonToken.EndArray)
				{
					// Only scalar values are collected from reader.Value and then copied into an
					// array of the column's element type, e.g. [1,2] into an Int64[] column.
					items.Add(reader.Value);
					reader.ReadAndAssert();
				}
				Array array = Array.CreateInstance(column.DataType.GetElementType(), items.Count);
				((ICollection)items).CopyTo(array, 0);
				row[columnName] = array;
			}
			else
			{
				// A JSON null, or a null returned by the serializer, is stored as DBNull.
				object cellValue = reader.Value == null ? DBNull.Value : serializer.Deserialize(reader, column.DataType) ?? DBNull.Value;
				row[columnName] = cellValue;
			}
			// Moves past the value's last token to the next property name, or to EndObject, which
			// ends the loop.
			reader.ReadAndAssert();
		}
		row.EndEdit();
		table.Rows.Add(row);
	}

	private static Type GetColumnDataType(JsonReader reader)
	{
		JsonToken tokenType = reader.TokenType;
		switch (tokenType)
		{
			case JsonToken.Integer:
			case JsonToken.Float:
			case JsonToken.String:
			case JsonToken.Boolean:
			case JsonToken.Date:
			case JsonToken.Bytes:
				// Scalar tokens take the CLR type the reader reports, e.g. Int64 for an Integer
				// token.
				return reader.ValueType;
			case JsonToken.Null:
			case JsonToken.Undefined:
			// EndArray arrives here from an empty array, so [] gives a string[] column.
			case JsonToken.EndArray:
				return typeof(string);
			case JsonToken.StartArray:
				// Consumes StartArray so the first element decides: an object gives a nested
				// table, anything else an array of that element's type, recursively, so [[1]]
				// gives Int64[][].
				reader.ReadAndAssert();
				if (reader.TokenType == JsonToken.StartObject)
				{
					return typeof(DataTable);
				}
				return GetColumnDataType(reader).MakeArrayType();
			default:
				// Any other token, such as an object given directly as a value, is rejected.
				throw ApiException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973363687), CultureInfo.InvariantCulture, tokenType));
		}
	}

	public override bool CanConvert(Type objectType)
	{
		return typeof(DataTable).IsAssignableFrom(objectType);
	}
}
