/// <summary>
/// Reads a whole number from a run of characters in a buffer: an optional leading '-', then
/// decimal digits only. Fails on an empty run, any other character, or a value out of range.
/// </summary>
internal static class CharNumberParser
{
    public static bool TryParseInt64(char[] chars, int start, int length, out long value)
    {
        value = 0;
        if (length <= 0)
        {
            return false;
        }

        bool negative = chars[start] == '-';
        int index = negative ? start + 1 : start;
        int end = start + length;
        if (index == end)
        {
            return false;
        }

        // Accumulated as a negative number, whose range reaches one further than the positive.
        long result = 0;
        for (; index < end; index++)
        {
            int digit = chars[index] - '0';
            if (digit < 0 || digit > 9)
            {
                return false;
            }

            if (result < (long.MinValue + digit) / 10)
            {
                return false;
            }

            result = result * 10 - digit;
        }

        if (!negative)
        {
            if (result == long.MinValue)
            {
                return false;
            }

            result = -result;
        }

        value = result;
        return true;
    }

    public static bool TryParseInt32(char[] chars, int start, int length, out int value)
    {
        value = 0;
        if (!TryParseInt64(chars, start, length, out long result) || result < int.MinValue || result > int.MaxValue)
        {
            return false;
        }

        value = (int)result;
        return true;
    }
}
