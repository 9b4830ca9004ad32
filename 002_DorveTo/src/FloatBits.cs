using System;

/// <summary>
///     Performs unsafe type conversions.
/// </summary>
internal struct FloatBits
{
    private nint _value;

    public nint Value
    {
        get { return _value; }
        set { _value = value; }
    }

    /// <summary>
    ///     Converts a <see cref="float" /> value to a <see cref="FloatBits" />.
    /// </summary>
    /// <param name="d">The <see cref="float" /> value to convert.</param>
    /// <returns>The float converted to a <see cref="FloatBits" />.</returns>
    public static unsafe implicit operator FloatBits(float d)
    {
        FloatBits conv = new FloatBits();
        // In a 32-bit process nint holds only 4 bytes, so the float's own bits are stored. In a
        // 64-bit process the value is widened to double first, which is exact.
        if (IntPtr.Size == 4)
        {
            conv.Value = *((nint*)(&d));
        }
        else
        {
            double v = d;
            conv.Value = *((nint*)(&v));
        }

        return conv;
    }

    /// <summary>
    ///     Converts a <see cref="double" /> value to a <see cref="FloatBits" />.
    /// </summary>
    /// <param name="d">The <see cref="double" /> value to convert.</param>
    /// <returns>The double converted to a <see cref="FloatBits" />.</returns>
    public static unsafe implicit operator FloatBits(double d)
    {
        FloatBits conv = new FloatBits();
        if (IntPtr.Size == 4)
        {
            // Narrowing to float loses precision in a 32-bit process. For example, 0.1 read back
            // as double gives 0.100000001490116.
            var v = (float)d;
            conv.Value = *((nint*)(&v));
        }
        else
        {
            conv.Value = *((nint*)(&d));
        }

        return conv;
    }

    /// <summary>
    ///     Converts a <see cref="FloatBits" /> value to a <see cref="float" />.
    /// </summary>
    /// <param name="d">The <see cref="FloatBits" /> value to convert.</param>
    /// <returns>The <see cref="FloatBits" /> converted to a <see cref="float" />.</returns>
    public static unsafe implicit operator float(FloatBits d)
    {
        if (IntPtr.Size == 4)
        {
            return *((float*)(&d._value));
        }

        // In a 64-bit process the stored bits are a double, so reading a float rounds that double.
        return (float)*((double*)(&d._value));
    }

    /// <summary>
    ///     Converts a <see cref="FloatBits" /> value to a <see cref="double" />.
    /// </summary>
    /// <param name="d">The <see cref="FloatBits" /> value to convert.</param>
    /// <returns>The <see cref="FloatBits" /> converted to a <see cref="double" />.</returns>
    public static unsafe implicit operator double(FloatBits d)
    {
        if (IntPtr.Size == 4)
        {
            return *((float*)(&d._value));
        }

        return *((double*)(&d._value));
    }
}
