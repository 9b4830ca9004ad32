using System;

/// <summary>
/// A native floating point value as macOS passes it (CGFloat): a double on 64-bit processes, a float
/// on 32-bit ones, held in its raw bits.
/// </summary>
internal struct CGFloat
{
    public IntPtr Value;

    public static explicit operator CGFloat(double value)
    {
        CGFloat result;
        if (IntPtr.Size == 8)
        {
            result.Value = new IntPtr(BitConverter.DoubleToInt64Bits(value));
        }
        else
        {
            result.Value = new IntPtr(BitConverter.ToInt32(BitConverter.GetBytes((float)value), 0));
        }
        return result;
    }

    public static explicit operator double(CGFloat value)
    {
        if (IntPtr.Size == 8)
        {
            return BitConverter.Int64BitsToDouble(value.Value.ToInt64());
        }
        return BitConverter.ToSingle(BitConverter.GetBytes(value.Value.ToInt32()), 0);
    }
}
