using System;

/// <summary>
/// Unix time conversions.
/// </summary>
internal static class UnixTime
{
    /// <summary>
    /// Milliseconds elapsed since 1970-01-01 UTC.
    /// </summary>
    public static long ToUnixMilliseconds(DateTime time)
    {
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // A local or unspecified DateTime is subtracted as if it were UTC; the result is rounded
        // to the nearest millisecond and is negative before 1970.
        return Convert.ToInt64((time - epoch).TotalMilliseconds);
    }
}
