/// <summary>
/// Bit-field reads of the packed point records (return numbers, scan flags, classification bits).
/// </summary>
internal static class Numeric
{
    /// <summary>
    /// The count bits of value that start at bit start (bit 0 the lowest), shifted down: for
    /// 0b1011_0110 with start 3 and count 3 that is 0b110 = 6.
    /// </summary>
    public static int BitExtracter(int value, int start, int count)
    {
        return (value >> start) & ((1 << count) - 1);
    }
}
