/*
 * Converts DateTime and DateTimeOffset values to and from JSON strings for Newtonsoft.Json, using
 * an optional format, a culture and DateTimeStyles set through the setters. Writing can shift the
 * value to UTC before formatting it as text. Reading accepts null tokens, dates the reader already
 * parsed, and strings. Strings are parsed exactly when a format is set and leniently otherwise.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

internal sealed class DateTimeConverter : DateAwareConverter
{
    private string _mDateFormat;
    private CultureInfo _mCulture;
    /// <summary>
    /// Defaults to RoundtripKind so parsing keeps the kind or offset that the text carries.
    /// </summary>
    private DateTimeStyles _mDateTimeStyles = DateTimeStyles.RoundtripKind;

    public DateTimeConverter()
    {
    }

    public DateTimeStyles GetDateTimeStyles() => _mDateTimeStyles;

    public void SetDateTimeStyles(DateTimeStyles styles)
    {
        _mDateTimeStyles = styles;
    }

    /// <summary>
    /// Reports an unset format as an empty string; the converter itself reads the field directly.
    /// </summary>
    public string GetDateFormat() => _mDateFormat ?? string.Empty;

    public void SetDateFormat(string format)
    {
        // Null and empty both clear the format, so reading falls back to Parse and writing falls
        // back to the resolved default format.
        _mDateFormat = string.IsNullOrEmpty(format) ? null : format;
    }

    /// <summary>
    /// An unset culture follows the current culture at each call, not the culture at the time it
    /// was set.
    /// </summary>
    public CultureInfo GetCulture() => _mCulture ?? CultureInfo.CurrentCulture;

    public void SetCulture(CultureInfo culture)
    {
        _mCulture = culture;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        string text;

        if (value is DateTime dateTime)
        {
            // Either universal flag makes the output UTC; for example, a local 10:00 at UTC+2 is
            // written as 08:00.
            if ((_mDateTimeStyles & DateTimeStyles.AdjustToUniversal) == DateTimeStyles.AdjustToUniversal
                || (_mDateTimeStyles & DateTimeStyles.AssumeUniversal) == DateTimeStyles.AssumeUniversal)
            {
                dateTime = dateTime.ToUniversalTime();
            }

            text = dateTime.ToString(_mDateFormat ?? StringResolver.ResolveString(-1973362760), GetCulture());
        }
        else if (value is DateTimeOffset dateTimeOffset)
        {
            if ((_mDateTimeStyles & DateTimeStyles.AdjustToUniversal) == DateTimeStyles.AdjustToUniversal
                || (_mDateTimeStyles & DateTimeStyles.AssumeUniversal) == DateTimeStyles.AssumeUniversal)
            {
                dateTimeOffset = dateTimeOffset.ToUniversalTime();
            }

            text = dateTimeOffset.ToString(_mDateFormat ?? StringResolver.ResolveString(-1973362760), GetCulture());
        }
        else
        {
            // Any value other than the two date types is rejected with a message that includes its
            // type.
            throw new ApiException(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973362835), CultureInfo.InvariantCulture, JsonTypeHelper.GetObjectType(value)));
        }

        writer.WriteValue(text);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var isNullable = JsonTypeHelper.IsNullableType(objectType);

        // A null token is accepted only when the target is Nullable<T>.
        if (reader.TokenType == JsonToken.Null)
        {
            if (!isNullable)
            {
                throw ApiException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973363776), CultureInfo.InvariantCulture, objectType));
            }

            return null;
        }

        // Unwraps DateTime? to DateTime so the type checks below compare against the plain type.
        var targetType = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;

        if (reader.TokenType == JsonToken.Date)
        {
            if (targetType == typeof(DateTimeOffset))
            {
                if (!(reader.Value is DateTimeOffset))
                {
                    // The DateTimeOffset constructor uses the Kind: a UTC value gets a zero
                    // offset, and a local or unspecified value gets the local offset.
                    return new DateTimeOffset((DateTime)reader.Value);
                }

                return reader.Value;
            }

            if (reader.Value is DateTimeOffset offset)
            {
                // Drops the offset and keeps the clock time as written, with Unspecified kind.
                return offset.DateTime;
            }

            return reader.Value;
        }

        if (reader.TokenType != JsonToken.String)
        {
            throw ApiException.Create(reader, MessageFormatter.FormatWith(StringResolver.ResolveString(-1973366592), CultureInfo.InvariantCulture, reader.TokenType));
        }

        var text = reader.Value.ToString();

        // An empty string becomes null only for nullable targets; for non-nullable targets it
        // falls through and parsing throws.
        if (string.IsNullOrEmpty(text) && isNullable)
        {
            return null;
        }

        if (targetType == typeof(DateTimeOffset))
        {
            if (!string.IsNullOrEmpty(_mDateFormat))
            {
                // ParseExact requires the text to match the format exactly under the configured
                // culture and styles.
                return DateTimeOffset.ParseExact(text, _mDateFormat, GetCulture(), _mDateTimeStyles);
            }

            return DateTimeOffset.Parse(text, GetCulture(), _mDateTimeStyles);
        }

        if (!string.IsNullOrEmpty(_mDateFormat))
        {
            return DateTime.ParseExact(text, _mDateFormat, GetCulture(), _mDateTimeStyles);
        }

        return DateTime.Parse(text, GetCulture(), _mDateTimeStyles);
    }
}
