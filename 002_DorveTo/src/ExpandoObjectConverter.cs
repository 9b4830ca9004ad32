/*
 * Reads arbitrary JSON into nested ExpandoObjects, lists and primitive values by recursive
 * descent: ReadValue picks a branch from the current token, and ReadObject and ReadList call back
 * into it for each member or element. Writing is turned off, and WriteJson does nothing.
 */
using Newtonsoft.Json;

/// <summary>
/// Converts dynamic objects from JSON.
/// </summary>
internal sealed class ExpandoObjectConverter : ValueSerializer
{
	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
	}

	public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
	{
		return ReadValue(reader);
	}

	private object ReadValue(JsonReader reader)
	{
		// Fails when no value is left to read.
		if (!reader.MoveToContent())
		{
			throw ApiException.Create(reader, "Unexpected end when reading dynamic object.");
		}
		switch (reader.TokenType)
		{
		case JsonToken.StartObject:
			return ReadObject(reader);
		case JsonToken.StartArray:
			return ReadList(reader);
		default:
			if (JsonTokenHelper.IsPrimitiveToken(reader.TokenType))
			{
				return reader.Value;
			}
			throw ApiException.Create(reader, MessageFormatter.FormatWith("Unexpected token when converting dynamic object: {0}", System.Globalization.CultureInfo.InvariantCulture, reader.TokenType));
		}
	}

	private object ReadList(JsonReader reader)
	{
		System.Collections.Generic.IList<object> list = new System.Collections.Generic.List<object>();
		while (reader.Read())
		{
			// Comments inside arrays are skipped, and any other token starts an element, so nested
			// arrays and objects recurse through ReadValue.
			switch (reader.TokenType)
			{
			case JsonToken.Comment:
				break;
			default:
				list.Add(ReadValue(reader));
				break;
			case JsonToken.EndArray:
				return list;
			}
		}
		// The input ran out before the closing bracket.
		throw ApiException.Create(reader, "Unexpected end when reading dynamic object.");
	}

	private object ReadObject(JsonReader reader)
	{
		System.Collections.Generic.IDictionary<string, object> expandoObject = new System.Dynamic.ExpandoObject();
		while (reader.Read())
		{
			switch (reader.TokenType)
			{
			case JsonToken.PropertyName:
			{
				// A repeated key overwrites the earlier value, since the indexer assigns rather
				// than adds.
				string key = reader.Value.ToString();
				// Advance from the name to its value token before reading it.
				if (!reader.Read())
				{
					throw ApiException.Create(reader, "Unexpected end when reading dynamic object.");
				}
				object obj = ReadValue(reader);
				expandoObject[key] = obj;
				break;
			}
			case JsonToken.Comment:
				break;
			case JsonToken.EndObject:
				return expandoObject;
			}
		}
		throw ApiException.Create(reader, "Unexpected end when reading dynamic object.");
	}

	public override bool CanConvert(System.Type objectType)
	{
		return objectType == typeof(System.Dynamic.ExpandoObject);
	}

	public override bool CanWrite()
	{
		return false;
	}
}
