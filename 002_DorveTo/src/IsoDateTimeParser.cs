/*
 * Parses a date-time from a range of a char array. The accepted form is year-month-day, 'T', then
 * hours:minutes:seconds, with an optional fraction and an optional zone of Z or a signed hour
 * offset with optional minutes. TryParse checks the date, the 'T' separator, the time and the zone
 * in that order, and each step tests its characters against the end of the range. The parsed parts
 * are written into the struct's public fields. Positions inside the date and time come from the
 * static offset fields added to the start index, and the whole range must be consumed for parsing
 * to succeed.
 */
using System;

internal struct IsoDateTimeParser
{
    public int Year;
    public int Month;
    public int Day;
    public int Hour;
    public int Minute;
    public int Second;
    public int Fraction;
    public int OffsetHours;
    public int OffsetMinutes;
    public TimeZoneKind Kind;

    /// <summary>
    /// TryParse sets text and end, and every helper reads them. end is exclusive, and bounds checks
    /// compare against it rather than the array length, so the caller's range must fit inside the
    /// array.
    /// </summary>
    private char[] text;
    private int end;

    private static readonly int[] Power10;
    private static readonly int YearDashOffset;
    private static readonly int MonthOffset;
    private static readonly int MonthDashOffset;
    private static readonly int DayOffset;
    private static readonly int DateSeparatorOffset;
    private static readonly int TimeOffset;
    private static readonly int HourColonOffset;
    private static readonly int MinuteOffset;
    private static readonly int MinuteColonOffset;
    private static readonly int SecondOffset;
    private static readonly int TimeLength;
    private static readonly int ZoneHourOffset;
    private static readonly int ZoneHourLength;

    /// <summary>
    /// Results are written to this struct's own fields, so the call needs a mutable variable;
    /// called on a readonly field, it would fill a copy. Fields for parts that are absent, such as
    /// Kind when no zone is given, are not reset.
    /// </summary>
    public bool TryParse(char[] text, int startIndex, int length)
    {
        this.text = text;
        end = startIndex + length;
        if (ParseDate(startIndex))
        {
            if (ParseChar(DateSeparatorOffset + startIndex, 'T') && ParseTimeAndZone(TimeOffset + startIndex))
            {
                return true;
            }
        }
        return false;
    }

    private bool ParseDate(int start)
    {
        // The 1 <= Year check runs before DateTime.DaysInMonth, which throws for year 0. Day
        // limits follow leap years, so 2024-02-29 passes and 2023-02-29 fails.
        return Parse4Digit(start, out Year)
            && 1 <= Year
            && ParseChar(start + YearDashOffset, '-')
            && Parse2Digit(start + MonthOffset, out Month)
            && 1 <= Month
            && Month <= 12
            && ParseChar(start + MonthDashOffset, '-')
            && Parse2Digit(start + DayOffset, out Day)
            && 1 <= Day
            && Day <= DateTime.DaysInMonth(Year, Month);
    }

    private bool ParseTimeAndZone(int start)
    {
        return ParseTime(ref start) && ParseZone(start);
    }

    private bool ParseTime(ref int start)
    {
        // Hour 24 is accepted only as 24:00:00. A nonzero fraction also rejects it further down.
        if (!Parse2Digit(start, out Hour)
            || Hour > 24
            || !ParseChar(start + HourColonOffset, ':')
            || !Parse2Digit(start + MinuteOffset, out Minute)
            || Minute >= 60
            || !ParseChar(start + MinuteColonOffset, ':')
            || !Parse2Digit(start + SecondOffset, out Second)
            || Second >= 60
            || Hour == 24 && (Minute != 0 || Second != 0))
        {
            return false;
        }

        start += TimeLength;
        // The fraction is optional. After the loop, start points at the first non-digit character,
        // which is where the zone begins.
        if (ParseChar(start, '.'))
        {
            Fraction = 0;
            int digits = 0;
            // At most seven digits are read. Any further digits stay unread and are left for
            // ParseZone.
            while (++start < end && digits < 7)
            {
                int digit = text[start] - '0';
                if (digit < 0 || digit > 9)
                {
                    break;
                }
                Fraction = Fraction * 10 + digit;
                digits++;
            }

            if (digits < 7)
            {
                if (digits == 0)
                {
                    return false;
                }
                // Shorter fractions are scaled by Power10[7 - digits]. For ".5", one digit is
                // read, so Fraction 5 is multiplied by Power10[6].
                Fraction *= Power10[7 - digits];
            }

            if (Hour == 24 && Fraction != 0)
            {
                return false;
            }
        }
        return true;
    }

    private bool ParseZone(int start)
    {
        // When nothing follows the time, Kind is left unchanged and parsing succeeds.
        if (start < end)
        {
            char sign = text[start];
            if (sign == 'Z' || sign == 'z')
            {
                Kind = TimeZoneKind.Utc;
                start++;
            }
            else
            {
                // A sign needs at least two more characters, and the hour digits are read at
                // ZoneHourOffset from the sign. The <= 99 test always holds for two digits. Any
                // character other than '+' or '-' leaves start where it was.
                if (start + 2 < end && Parse2Digit(start + ZoneHourOffset, out OffsetHours) && OffsetHours <= 99)
                {
                    if (sign == '+')
                    {
                        Kind = TimeZoneKind.EastOfUtc;
                        start += ZoneHourLength;
                    }
                    else if (sign == '-')
                    {
                        Kind = TimeZoneKind.WestOfUtc;
                        start += ZoneHourLength;
                    }
                }

                // Minutes may follow with or without a colon, or may be missing. Any leftover
                // character makes the final start == end test fail.
                if (start < end)
                {
                    if (ParseChar(start, ':'))
                    {
                        start++;
                        if (start + 1 < end && Parse2Digit(start, out OffsetMinutes) && OffsetMinutes <= 99)
                        {
                            start += 2;
                        }
                    }
                    else if (start + 1 < end && Parse2Digit(start, out OffsetMinutes) && OffsetMinutes <= 99)
                    {
                        start += 2;
                    }
                }
            }
        }
        return start == end;
    }

    /// <summary>
    /// Each character is converted as char - '0' and accepted only in the range 0..9. On failure,
    /// value is set to 0.
    /// </summary>
    private bool Parse4Digit(int start, out int value)
    {
        if (start + 3 < end)
        {
            int digit1 = text[start] - '0';
            int digit2 = text[start + 1] - '0';
            int digit3 = text[start + 2] - '0';
            int digit4 = text[start + 3] - '0';
            if (0 <= digit1 && digit1 < 10 && 0 <= digit2 && digit2 < 10 && 0 <= digit3 && digit3 < 10 && 0 <= digit4 && digit4 < 10)
            {
                value = ((digit1 * 10 + digit2) * 10 + digit3) * 10 + digit4;
                return true;
            }
        }
        value = 0;
        return false;
    }

    private bool Parse2Digit(int start, out int value)
    {
        if (start + 1 < end)
        {
            int digit1 = text[start] - '0';
            int digit2 = text[start + 1] - '0';
            if (0 <= digit1 && digit1 < 10 && 0 <= digit2 && digit2 < 10)
            {
                value = digit1 * 10 + digit2;
                return true;
            }
        }
        value = 0;
        return false;
    }

    private bool ParseChar(int start, char ch)
    {
        return start < end && text[start] == ch;
    }
}
