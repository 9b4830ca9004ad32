using System;
using Newtonsoft.Json;
using System.Globalization;

/// <summary>
/// Writes and reads dates as whole seconds since 1970-01-01 UTC.
/// </summary>
internal sealed class UnixTimeConverter : DateAwareConverter
{
	internal static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		long seconds;
		if (value is DateTime)
		{
			DateTime dateTime = (DateTime)value;
			// Local times are converted to UTC first; fractional seconds are truncated.
			seconds = (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
		}
		else if (value is DateTimeOffset)
		{
			seconds = (long)(((DateTimeOffset)value).ToUniversalTime() - (DateTimeOffset)UnixEpoch).TotalSeconds;
		}
		else
		{
			throw new ApiException(StringResolver.ResolveString(-1973366653));
		}
		// Dates before the epoch are rejected rather than written as negative numbers.
		if (seconds < 0L)
		{
			throw new ApiException(StringResolver.ResolveString(-1973366086));
		}
		writer.WriteValue(seconds);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		bool isNullable = JsonTypeHelper.IsNullableType(objectType);
		// A null token is allowed only for nullable target types.
		if (reader.TokenType == Newtonsoft.Json.JsonToken.Null)
		{
			if (!isNullable)
			{
				throw ApiException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973363776), CultureInfo.InvariantCulture, objectType));
			}
			return null;
		}
		long seconds;
		if (reader.TokenType == Newtonsoft.Json.JsonToken.Integer)
		{
			// Integer tokens are read as long; a string like "1700000000" is parsed as well.
			seconds = (long)reader.Value;
		}
		else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
		{
			if (!long.TryParse((string)reader.Value, out seconds))
			{
				throw ApiException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973366241), CultureInfo.InvariantCulture, objectType));
			}
		}
		else
		{
			throw ApiException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973365822), CultureInfo.InvariantCulture, reader.TokenType));
		}
		if (seconds >= 0L)
		{
			DateTime dateTime = UnixEpoch.AddSeconds(seconds);
			// A DateTimeOffset target, nullable or not, gets a zero offset; anything else gets a
			// UTC DateTime.
			if ((isNullable ? Nullable.GetUnderlyingType(objectType) : objectType) == typeof(DateTimeOffset))
			{
				return new DateTimeOffset(dateTime, TimeSpan.Zero);
			}
			return dateTime;
		}
		// Negative seconds are rejected, mirroring the write side.
		throw ApiException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973365880), CultureInfo.InvariantCulture, objectType));
	}
}
