/// <summary>
/// Converts a NumericBox to a byte by first taking its int conversion and then narrowing that int
/// to a byte.
/// </summary>
public static class ByteCastExtensions
{
    public static byte ToByte(this NumericBox value)
    {
        return (byte)(int)value;
    }
}
