/*
 * Converts between DateTime or DateTimeOffset values and their JSON text forms: an ISO 8601 form
 * and a slash-delimited form built around Unix milliseconds with an optional offset. Parsing entry
 * points try the slash form when the text starts with '/', then the ISO form when it looks like
 * yyyy-MM-ddT..., and finally an exact parse with a caller-supplied format hint. Each parsed
 * DateTime passes through AdjustToMode. Writing goes through FormatDateTime, which fills a
 * caller's char buffer and returns the next free index, helped by FormatIsoDateTime, WriteOffset
 * and GetDateValues.
 */
using System;
using System.Globalization;
using System.Xml;
using Newtonsoft.Json;

internal static class DateConverter
{
	/// <summary>
	/// Tick count used as the zero point for Unix milliseconds: subtracted before dividing by 10000
	/// ticks per millisecond, and added back after multiplying.
	/// </summary>
	internal static readonly long UnixEpochTicks;

	/// <summary>
	/// Tables used by GetDateValues, read so that entry m-1 holds the days of the year before month
	/// m; the 366 version is chosen for leap years.
	/// </summary>
	private static readonly int[] DaysToMonth365;

	private static readonly int[] DaysToMonth366;

	/// <summary>
	/// Offset of the local time zone at this particular instant, so daylight saving in force on
	/// that date is reflected.
	/// </summary>
	public static TimeSpan GetLocalOffset(this DateTime value)
	{
		return TimeZoneInfo.Local.GetUtcOffset(value);
	}

	public static XmlDateTimeSerializationMode ToXmlDateTimeSerializationMode(DateTimeKind kind)
	{
		// Maps each DateTimeKind to the XmlDateTimeSerializationMode of the same name; any value
		// outside the enum throws.
		switch (kind)
		{
		case DateTimeKind.Local:
			return XmlDateTimeSerializationMode.Local;
		case DateTimeKind.Utc:
			return XmlDateTimeSerializationMode.Utc;
		case DateTimeKind.Unspecified:
			return XmlDateTimeSerializationMode.Unspecified;
		default:
			throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973192723), kind, StringResolver.ResolveString(-1973192720));
		}
	}

	internal static DateTime AdjustToMode(DateTime dt, DateTimeZoneHandling serializationMode)
	{
		// Example: a Local value under Utc handling is shifted with ToUniversalTime, while an
		// Unspecified one is only retagged and keeps its clock ticks. RoundtripKind returns the
		// value untouched.
		switch (serializationMode)
		{
		case DateTimeZoneHandling.Local:
			dt = SwitchToLocalTime(dt);
			break;
		case DateTimeZoneHandling.Utc:
			dt = SwitchToUtcTime(dt);
			break;
		case DateTimeZoneHandling.Unspecified:
			dt = new DateTime(dt.Ticks, DateTimeKind.Unspecified);
			break;
		case DateTimeZoneHandling.RoundtripKind:
			break;
		default:
			throw new ArgumentException(StringResolver.ResolveString(-1973192803));
		}
		return dt;
	}

	private static DateTime SwitchToLocalTime(DateTime value)
	{
		// Unspecified values are taken as already being local clock time and only retagged; only
		// Utc values are shifted.
		switch (value.Kind)
		{
		case DateTimeKind.Unspecified:
			return new DateTime(value.Ticks, DateTimeKind.Local);
		case DateTimeKind.Utc:
			return value.ToLocalTime();
		case DateTimeKind.Local:
			return value;
		}
		return value;
	}

	private static DateTime SwitchToUtcTime(DateTime value)
	{
		// Mirror of SwitchToLocalTime: an Unspecified value is assumed to already be UTC clock
		// time.
		switch (value.Kind)
		{
		case DateTimeKind.Unspecified:
			return new DateTime(value.Ticks, DateTimeKind.Utc);
		case DateTimeKind.Utc:
			return value;
		case DateTimeKind.Local:
			return value.ToUniversalTime();
		}
		return value;
	}

	private static long ToUniversalTicks(DateTime value)
	{
		// Non-UTC values use the local zone offset at that instant.
		if (value.Kind == DateTimeKind.Utc)
		{
			return value.Ticks;
		}
		return ToUniversalTicks(value, value.GetLocalOffset());
	}

	private static long ToUniversalTicks(DateTime value, TimeSpan offset)
	{
		// MinValue and MaxValue pass through unshifted, so the range ends are not moved by an
		// offset.
		if (value.Kind == DateTimeKind.Utc || value == DateTime.MaxValue || value == DateTime.MinValue)
		{
			return value.Ticks;
		}
		// Subtracting the offset turns clock time into UTC: 12:00 at +02:00 gives 10:00. The
		// result is clamped to 0 up to the largest tick count DateTime accepts.
		long num = value.Ticks - offset.Ticks;
		if (num > 3155378975999999999L)
		{
			return 3155378975999999999L;
		}
		if (num < 0)
		{
			return 0L;
		}
		return num;
	}

	internal static long GetUnixMilliseconds(DateTime value, TimeSpan offset)
	{
		return UniversalTicksToUnixMilliseconds(ToUniversalTicks(value, offset));
	}

	internal static long GetUnixMilliseconds(DateTime value)
	{
		return GetUnixMilliseconds(value, inherit: true);
	}

	/// <summary>
	/// With inherit false the ticks are used as they are, whatever the Kind.
	/// </summary>
	internal static long GetUnixMilliseconds(DateTime value, bool inherit)
	{
		long ticks = (inherit ? ToUniversalTicks(value) : value.Ticks);
		return UniversalTicksToUnixMilliseconds(ticks);
	}

	private static long UniversalTicksToUnixMilliseconds(long ticks)
	{
		// Integer division truncates toward zero, so sub-millisecond ticks are dropped.
		return (ticks - UnixEpochTicks) / 10000;
	}

	internal static DateTime UnixMillisecondsToDateTime(long jsonDateTime)
	{
		// Inverse of the millisecond conversion, tagged Utc. A count outside DateTime's range
		// makes the constructor throw.
		return new DateTime(jsonDateTime * 10000 + UnixEpochTicks, DateTimeKind.Utc);
	}

	internal static bool TryReadDateTime(CharSegment text, DateTimeZoneHandling serializationMode, out DateTime result)
	{
		DateTime dateTime = default(DateTime);
		IsoDateTimeParser parser = default(IsoDateTimeParser);
		// A failed parse returns false with a default result; nothing is thrown.
		if (!parser.TryParse(text.GetBuffer(), text.GetOffset(), text.GetLength()))
		{
			result = default(DateTime);
			return false;
		}
		// Without a zone designator the value stays Unspecified, as CreateDateTime builds it,
		// until AdjustToMode.
		DateTime result2 = CreateDateTime(parser);
		switch (parser.Kind)
		{
		case TimeZoneKind.Utc:
			result2 = new DateTime(result2.Ticks, DateTimeKind.Utc);
			break;
		case TimeZoneKind.WestOfUtc:
		{
			TimeSpan timeSpan = new TimeSpan(parser.OffsetHours, parser.OffsetMinutes, 0);
			// West of UTC the clock is behind, so adding the offset gives UTC: 10:00-05:00 becomes
			// 15:00 UTC, which is then converted to local time.
			long num2 = result2.Ticks + timeSpan.Ticks;
			dateTime = DateTime.MaxValue;
			if (num2 <= dateTime.Ticks)
			{
				result2 = new DateTime(num2, DateTimeKind.Utc).ToLocalTime();
			}
			else
			{
				// If UTC would pass DateTime's maximum, the local offset is added to the clock
				// ticks instead and the sum is clamped to MaxValue. The result is a Local value
				// rather than an exception.
				num2 += result2.GetLocalOffset().Ticks;
				dateTime = DateTime.MaxValue;
				if (num2 > dateTime.Ticks)
				{
					dateTime = DateTime.MaxValue;
					num2 = dateTime.Ticks;
				}
				result2 = new DateTime(num2, DateTimeKind.Local);
			}
			break;
		}
		case TimeZoneKind.EastOfUtc:
		{
			TimeSpan timeSpan = new TimeSpan(parser.OffsetHours, parser.OffsetMinutes, 0);
			// East of UTC the offset is subtracted. Below MinValue the same fallback applies,
			// clamped at the lower end.
			long num = result2.Ticks - timeSpan.Ticks;
			dateTime = DateTime.MinValue;
			if (num >= dateTime.Ticks)
			{
				result2 = new DateTime(num, DateTimeKind.Utc).ToLocalTime();
				break;
			}
			num += result2.GetLocalOffset().Ticks;
			dateTime = DateTime.MinValue;
			if (num < dateTime.Ticks)
			{
				dateTime = DateTime.MinValue;
				num = dateTime.Ticks;
			}
			result2 = new DateTime(num, DateTimeKind.Local);
			break;
		}
		}
		result = AdjustToMode(result2, serializationMode);
		return true;
	}

	internal static bool TryReadDateTimeOffset(CharSegment text, out DateTimeOffset result)
	{
		IsoDateTimeParser parser = default(IsoDateTimeParser);
		if (!parser.TryParse(text.GetBuffer(), text.GetOffset(), text.GetLength()))
		{
			result = default(DateTimeOffset);
			return false;
		}
		TimeSpan offset;
		// Offsets west of UTC become negative TimeSpans. Without a zone designator, the local
		// offset at the parsed clock time is used.
		switch (parser.Kind)
		{
		case TimeZoneKind.Utc:
			offset = new TimeSpan(0L);
			break;
		case TimeZoneKind.WestOfUtc:
			offset = new TimeSpan(-parser.OffsetHours, -parser.OffsetMinutes, 0);
			break;
		case TimeZoneKind.EastOfUtc:
			offset = new TimeSpan(parser.OffsetHours, parser.OffsetMinutes, 0);
			break;
		default:
			offset = TimeZoneInfo.Local.GetUtcOffset(CreateDateTime(parser));
			break;
		}
		long ticks = CreateDateTime(parser).Ticks;
		// The implied UTC instant must lie within DateTime's range, which the DateTimeOffset
		// constructor requires. For example, 0001-01-01T00:00+01:00 gives negative UTC ticks, so
		// false is returned instead of an exception.
		long num = ticks - offset.Ticks;
		if (num < 0 || num > 3155378975999999999L)
		{
			result = default(DateTimeOffset);
			return false;
		}
		result = new DateTimeOffset(ticks, offset);
		return true;
	}

	private static DateTime CreateDateTime(IsoDateTimeParser raw)
	{
		// ISO 8601 allows hour 24 for the end of a day. It is built as 00 of the same date and one
		// day is added, so 2020-01-31T24:00 becomes 2020-02-01T00:00. raw is a struct copy, so
		// resetting Hour leaves the caller's parser unchanged.
		bool flag = raw.Hour == 24;
		if (flag)
		{
			raw.Hour = 0;
		}
		DateTime dateTime = new DateTime(raw.Year, raw.Month, raw.Day, raw.Hour, raw.Minute, raw.Second);
		// The fraction is added as ticks of 100 ns each.
		dateTime = dateTime.AddTicks(raw.Fraction);
		if (flag)
		{
			dateTime = dateTime.AddDays(1.0);
		}
		return dateTime;
	}

	internal static bool TryParseDateTime(CharSegment text, DateTimeZoneHandling serializationMode, string dateTimeFormatHint, CultureInfo culture, out DateTime result)
	{
		// Forms are tried in order: slash form, ISO form, then the format hint. A failed slash or
		// ISO attempt still falls through to the hint.
		if (text.GetLength() > 0)
		{
			int index = text.GetOffset();
			if (text[index] == '/')
			{
				if (text.GetLength() >= 9 && text.StartsWithAt(StringResolver.ResolveString(-1973192891)) && text.EndsWithAt(StringResolver.ResolveString(-1973192874)) && TryParseDateTimeMicrosoft(text, serializationMode, out result))
				{
					return true;
				}
			}
			else if (text.GetLength() >= 19 && text.GetLength() <= 40 && char.IsDigit(text[index]) && text[index + 10] == 'T' && TryReadDateTime(text, serializationMode, out result))
			{
				return true;
			}
			if (!string.IsNullOrEmpty(dateTimeFormatHint) && TryParseDateTimeExact(text.ToString(), serializationMode, dateTimeFormatHint, culture, out result))
			{
				return true;
			}
		}
		result = default(DateTime);
		return false;
	}

	internal static bool TryParseDateTime(string text, DateTimeZoneHandling serializationMode, string dateTimeFormatHint, CultureInfo culture, out DateTime result)
	{
		if (text.Length > 0)
		{
			if (text[0] == '/')
			{
				if (text.Length >= 9 && text.StartsWith(StringResolver.ResolveString(-1973192891), StringComparison.Ordinal) && text.EndsWith(StringResolver.ResolveString(-1973192874), StringComparison.Ordinal) && TryParseDateTimeMicrosoft(new CharSegment(text.ToCharArray(), 0, text.Length), serializationMode, out result))
				{
					return true;
				}
			}
			else if (text.Length >= 19 && text.Length <= 40 && char.IsDigit(text[0]) && text[10] == 'T' && DateTime.TryParseExact(text, StringResolver.ResolveString(-1973192865), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out result))
			{
				result = AdjustToMode(result, serializationMode);
				return true;
			}
			if (!string.IsNullOrEmpty(dateTimeFormatHint) && TryParseDateTimeExact(text, serializationMode, dateTimeFormatHint, culture, out result))
			{
				return true;
			}
		}
		result = default(DateTime);
		return false;
	}

	/// <summary>
	/// Same dispatch as TryParseDateTime, but it produces a DateTimeOffset and no handling mode
	/// applies.
	/// </summary>
	internal static bool TryParseDateTimeOffset(CharSegment text, string dateTimeFormatHint, CultureInfo culture, out DateTimeOffset result)
	{
		if (text.GetLength() > 0)
		{
			int index = text.GetOffset();
			if (text[index] == '/')
			{
				if (text.GetLength() >= 9 && text.StartsWithAt(StringResolver.ResolveString(-1973192891)) && text.EndsWithAt(StringResolver.ResolveString(-1973192874)) && TryParseDateTimeOffsetMicrosoft(text, out result))
				{
					return true;
				}
			}
			else if (text.GetLength() >= 19 && text.GetLength() <= 40 && char.IsDigit(text[index]) && text[index + 10] == 'T' && TryReadDateTimeOffset(text, out result))
			{
				return true;
			}
			if (!string.IsNullOrEmpty(dateTimeFormatHint) && TryParseDateTimeOffsetExact(text.ToString(), dateTimeFormatHint, culture, out result))
			{
				return true;
			}
		}
		result = default(DateTimeOffset);
		return false;
	}

	internal static bool TryParseDateTimeOffset(string text, string dateTimeFormatHint, CultureInfo culture, out DateTimeOffset result)
	{
		if (text.Length > 0)
		{
			if (text[0] == '/')
			{
				if (text.Length >= 9 && text.StartsWith(StringResolver.ResolveString(-1973192891), StringComparison.Ordinal) && text.EndsWith(StringResolver.ResolveString(-1973192874), StringComparison.Ordinal) && TryParseDateTimeOffsetMicrosoft(new CharSegment(text.ToCharArray(), 0, text.Length), out result))
				{
					return true;
				}
			}
			else if (text.Length >= 19 && text.Length <= 40 && char.IsDigit(text[0]) && text[10] == 'T' && DateTimeOffset.TryParseExact(text, StringResolver.ResolveString(-1973192865), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out result) && TryReadDateTimeOffset(new CharSegment(text.ToCharArray(), 0, text.Length), out result))
			{
				return true;
			}
			if (!string.IsNullOrEmpty(dateTimeFormatHint) && TryParseDateTimeOffsetExact(text, dateTimeFormatHint, culture, out result))
			{
				return true;
			}
		}
		result = default(DateTimeOffset);
		return false;
	}

	private static bool TryParseMicrosoftDate(CharSegment text, out long ticks, out TimeSpan offsetValue, out DateTimeKind kind)
	{
		kind = DateTimeKind.Utc;
		// The search starts at relative position 7, one past where the number begins at 6, so the
		// minus of a negative count is not taken as an offset sign. '+' is looked for before '-'.
		int num = text.IndexOfChar('+', 7, text.GetLength() - 8);
		if (num == -1)
		{
			num = text.IndexOfChar('-', 7, text.GetLength() - 8);
		}
		// A signed offset marks the value Local and ends the number. Otherwise the number runs to
		// just before the last two characters, and the value stays Utc.
		if (num != -1)
		{
			kind = DateTimeKind.Local;
			if (!TryReadOffset(text, num + text.GetOffset(), out offsetValue))
			{
				ticks = 0L;
				return false;
			}
		}
		else
		{
			offsetValue = TimeSpan.Zero;
			num = text.GetLength() - 2;
		}
		// The digits from position 6 up to the sign or suffix are a count of Unix milliseconds,
		// despite the out name.
		return CharNumberParser.TryParseInt64(text.GetBuffer(), 6 + text.GetOffset(), num - 6, out ticks);
	}

	private static bool TryParseDateTimeMicrosoft(CharSegment text, DateTimeZoneHandling serializationMode, out DateTime result)
	{
		long ticks;
		TimeSpan offsetValue;
		DateTimeKind kind;
		if (!TryParseMicrosoftDate(text, out ticks, out offsetValue, out kind))
		{
			result = default(DateTime);
			return false;
		}
		DateTime dateTime = UnixMillisecondsToDateTime(ticks);
		// Local results are converted from the UTC instant to local clock time; Utc results are
		// kept as they are.
		result = ((kind == DateTimeKind.Unspecified) ? DateTime.SpecifyKind(dateTime.ToLocalTime(), DateTimeKind.Unspecified) : ((kind != DateTimeKind.Local) ? dateTime : dateTime.ToLocalTime()));
		result = AdjustToMode(result, serializationMode);
		return true;
	}

	private static bool TryParseDateTimeExact(string text, DateTimeZoneHandling serializationMode, string dateTimeFormatHint, CultureInfo culture, out DateTime result)
	{
		// RoundtripKind makes the Kind follow any zone designator in the text before the handling
		// mode is applied.
		if (DateTime.TryParseExact(text, dateTimeFormatHint, culture, DateTimeStyles.RoundtripKind, out result))
		{
			result = AdjustToMode(result, serializationMode);
			return true;
		}
		result = default(DateTime);
		return false;
	}

	private static bool TryParseDateTimeOffsetMicrosoft(CharSegment text, out DateTimeOffset value)
	{
		DateTime result;
		long ticks;
		TimeSpan offsetValue;
		DateTimeKind kind;
		if (!TryParseMicrosoftDate(text, out ticks, out offsetValue, out kind))
		{
			result = default(DateTime);
			value = result;
			return false;
		}
		// The UTC instant plus the offset gives the clock time: 0 milliseconds with +0100 yields
		// 01:00 at +01:00.
		DateTime dateTime = UnixMillisecondsToDateTime(ticks).Add(offsetValue);
		result = dateTime;
		value = new DateTimeOffset(result.Ticks, offsetValue);
		return true;
	}

	private static bool TryParseDateTimeOffsetExact(string text, string dateTimeFormatHint, CultureInfo culture, out DateTimeOffset dateTimeOffset)
	{
		if (!DateTimeOffset.TryParseExact(text, dateTimeFormatHint, culture, DateTimeStyles.RoundtripKind, out var result))
		{
			dateTimeOffset = default(DateTimeOffset);
			return false;
		}
		dateTimeOffset = result;
		return true;
	}

	private static bool TryReadOffset(CharSegment text, int pos, out TimeSpan result)
	{
		// pos points at the sign; any sign other than '-' counts as positive.
		bool num = text[pos] == '-';
		if (!CharNumberParser.TryParseInt32(text.GetBuffer(), pos + 1, 2, out var result2))
		{
			result = default(TimeSpan);
			return false;
		}
		int result3 = 0;
		// Two minute digits after the hours are read only when the length check leaves room;
		// otherwise minutes are zero, so an hours-only offset is accepted.
		if (text.GetLength() - pos > 5 && !CharNumberParser.TryParseInt32(text.GetBuffer(), pos + 3, 2, out result3))
		{
			result = default(TimeSpan);
			return false;
		}
		// Example: -0330 gives 3 h plus 30 min, which is then negated to -03:30.
		result = TimeSpan.FromHours(result2) + TimeSpan.FromMinutes(result3);
		if (num)
		{
			result = result.Negate();
		}
		return true;
	}

	internal static void WriteDateTime(System.IO.TextWriter writer, DateTime dateTime, DateFormatHandling serializationMode, string dateTimeFormatHint, CultureInfo culture)
	{
		if (string.IsNullOrEmpty(dateTimeFormatHint))
		{
			// 64 characters exceed the longest text FormatDateTime produces, which is about 35.
			char[] buffer = new char[64];
			int count = FormatDateTime(buffer, 0, dateTime, null, dateTime.Kind, serializationMode);
			writer.Write(buffer, 0, count);
		}
		else
		{
			writer.Write(dateTime.ToString(dateTimeFormatHint, culture));
		}
	}

	internal static int FormatDateTime(char[] buffer, int index, DateTime dateTime, TimeSpan? offset, DateTimeKind kind, DateFormatHandling serializationMode)
	{
		int num = index;
		if (serializationMode == DateFormatHandling.MicrosoftDateFormat)
		{
			// An explicit offset wins. Otherwise the local offset at this instant is used, both to
			// compute UTC milliseconds and to write the suffix.
			TimeSpan localUtcOffset = offset ?? dateTime.GetLocalOffset();
			long value = GetUnixMilliseconds(dateTime, localUtcOffset);
			// The layout is a fixed seven-character opening, the millisecond count, an optional
			// offset, then a fixed three-character closing; num advances past each part.
			StringResolver.ResolveString(-1973192838).CopyTo(0, buffer, num, 7);
			num += 7;
			string s = value.ToString(CultureInfo.InvariantCulture);
			s.CopyTo(0, buffer, num, s.Length);
			num += s.Length;
			switch (kind)
			{
			case DateTimeKind.Unspecified:
			case DateTimeKind.Local:
				// Local always gets an offset, Unspecified gets one except at MinValue and
				// MaxValue, and Utc never does.
				if (kind == DateTimeKind.Local || (dateTime != DateTime.MaxValue && dateTime != DateTime.MinValue))
				{
					num = WriteOffset(buffer, num, localUtcOffset, serializationMode);
				}
				break;
			}
			StringResolver.ResolveString(-1973192948).CopyTo(0, buffer, num, 3);
			num += 3;
		}
		else
		{
			num = FormatIsoDateTime(buffer, num, dateTime);
			// In the ISO form, Local adds a +hh:mm offset, Utc adds 'Z', and Unspecified adds
			// nothing.
			switch (kind)
			{
			case DateTimeKind.Local:
				num = WriteOffset(buffer, num, offset ?? dateTime.GetLocalOffset(), serializationMode);
				break;
			case DateTimeKind.Utc:
				buffer[num++] = 'Z';
				break;
			}
		}
		return num;
	}

	internal static int FormatIsoDateTime(char[] chars, int index, DateTime dateTime)
	{
		// The base length is 19 for yyyy-MM-ddTHH:mm:ss. The return value is the index just past
		// the written text.
		int num = 19;
		GetDateValues(dateTime, out var year, out var month, out var day);
		WriteDigits(chars, index, year, 4);
		chars[index + 4] = '-';
		WriteDigits(chars, index + 5, month, 2);
		chars[index + 7] = '-';
		WriteDigits(chars, index + 8, day, 2);
		chars[index + 10] = 'T';
		WriteDigits(chars, index + 11, dateTime.Hour, 2);
		chars[index + 13] = ':';
		WriteDigits(chars, index + 14, dateTime.Minute, 2);
		chars[index + 16] = ':';
		WriteDigits(chars, index + 17, dateTime.Second, 2);
		// Sub-second ticks are written with trailing zeros trimmed: half a second is 5000000,
		// trimmed to 5 with one digit, giving '.5' and a total length of 21. A whole second writes
		// no fraction.
		int num2 = (int)(dateTime.Ticks % 10000000);
		if (num2 != 0)
		{
			int num3 = 7;
			while (num2 % 10 == 0)
			{
				num3--;
				num2 /= 10;
			}
			chars[index + 19] = '.';
			WriteDigits(chars, index + 20, num2, num3);
			num += num3 + 1;
		}
		return index + num;
	}

	private static void WriteDigits(char[] chars, int offset, int value, int maxDigits)
	{
		// Fills from the rightmost position leftward, padding with zeros: value 7 with 2 digits
		// gives '07'. Digits beyond maxDigits are dropped.
		while (maxDigits-- != 0)
		{
			chars[offset + maxDigits] = (char)(value % 10 + 48);
			value /= 10;
		}
	}

	internal static int WriteOffset(char[] chars, int index, TimeSpan offset, DateFormatHandling serializationMode)
	{
		// A zero offset is written with '+'. Hours and minutes use absolute values so the sign
		// appears only once.
		chars[index++] = ((offset.Ticks < 0) ? '-' : '+');
		int value = Math.Abs(offset.Hours);
		WriteDigits(chars, index, value, 2);
		index += 2;
		// The ISO form puts a colon between hours and minutes (+05:30); the slash form writes
		// +0530.
		if (serializationMode == DateFormatHandling.IsoDateFormat)
		{
			chars[index++] = ':';
		}
		value = Math.Abs(offset.Minutes);
		WriteDigits(chars, index, value, 2);
		return index + 2;
	}

	internal static void WriteDateTimeOffset(System.IO.TextWriter writer, DateTimeOffset dateTimeOffset, DateFormatHandling serializationMode, string dateTimeFormatHint, CultureInfo culture)
	{
		if (string.IsNullOrEmpty(dateTimeFormatHint))
		{
			char[] buffer = new char[64];
			// ISO writes the offset's own clock time, and the slash form writes the UTC instant.
			// Both pass Local with the offset, so an offset suffix is always appended.
			int count = FormatDateTime(buffer, 0, (serializationMode == DateFormatHandling.IsoDateFormat) ? dateTimeOffset.DateTime : dateTimeOffset.UtcDateTime, dateTimeOffset.Offset, DateTimeKind.Local, serializationMode);
			writer.Write(buffer, 0, count);
		}
		else
		{
			writer.Write(dateTimeOffset.ToString(dateTimeFormatHint, culture));
		}
	}

	private static void GetDateValues(DateTime value, out int year, out int month, out int day)
	{
		// Ticks divided by ticks per day give days since 0001-01-01. These are split into 400-year
		// blocks of 146097 days, 100-year blocks of 36524, 4-year blocks of 1461, and single years
		// of 365.
		int num = (int)(value.Ticks / 864000000000L);
		int num2 = num / 146097;
		num -= num2 * 146097;
		int num3 = num / 36524;
		// The last day of a 400-year block divides to 4 centuries; clamping keeps it in the fourth
		// century, which holds the extra leap day. The same clamp below handles the last day of a
		// 4-year block.
		if (num3 == 4)
		{
			num3 = 3;
		}
		num -= num3 * 36524;
		int num4 = num / 1461;
		num -= num4 * 1461;
		int num5 = num / 365;
		if (num5 == 4)
		{
			num5 = 3;
		}
		// Example: day 365 is zero in every block except one full year, giving year 2 and
		// day-of-year 0, which is January 1.
		year = num2 * 400 + num3 * 100 + num4 * 4 + num5 + 1;
		num -= num5 * 365;
		// A year is leap in the fourth year of a 4-year block, unless that is a century year
		// (block 24) outside the fourth century. This matches the Gregorian 100/400 rule.
		int[] array = ((num5 == 3 && (num4 != 24 || num3 == 3)) ? DaysToMonth366 : DaysToMonth365);
		// Day-of-year divided by 64 is a starting guess that the loop moves up from, stopping at
		// the first entry greater than the day-of-year; that index is the month.
		int num6 = num >> 6;
		while (num >= array[num6])
		{
			num6++;
		}
		month = num6;
		day = num - array[num6 - 1] + 1;
	}
}
