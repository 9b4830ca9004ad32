using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;

[Serializable]
internal struct Half16 : ISerializable, IComparable<Half16>, IFormattable, IEquatable<Half16>
{
    private ushort bits;

    /// <summary>
    /// Epsilon is the smallest positive subnormal half (2^-24). MinNormal is 2^-14, and MaxValue is
    /// the largest finite half.
    /// </summary>
    public static readonly int SizeInBytes = 2;
    public static readonly float Epsilon = 5.9604645e-08f;
    public static readonly float MinNormal = 6.1035156e-05f;
    public static readonly float MaxValue = 65504f;
    public static readonly float MinValue = 0.00097656f;

    public unsafe Half16(float value)
    {
        // Clearing the struct first assigns all fields, which a struct constructor needs before it
        // may call an instance method.
        this = default(Half16);
        bits = SingleBitsToHalf(*(int*)&value);
    }

    public Half16(SerializationInfo info, StreamingContext context)
    {
        // The key must stay identical to the one written in GetObjectData.
        bits = (ushort)info.GetValue(StringResolver.ResolveString(-1973204413), typeof(ushort));
    }

    public bool IsZero()
    {
        // Treats both +0 and -0 as zero.
        return bits == 0 || bits == 0x8000;
    }

    public bool IsNaN()
    {
        return (bits & 0x7C00) == 0x7C00 && (bits & 0x03FF) != 0;
    }

    public bool IsPositiveInfinity()
    {
        return bits == 0x7C00;
    }

    public bool IsNegativeInfinity()
    {
        return bits == 0xFC00;
    }

    private ushort SingleBitsToHalf(int singleBits)
    {
        int sign = singleBits >> 16 & 0x8000;
        // Rebiases the exponent from 127 to 15. For 1.0f (0x3F800000): 127-112=15, mantissa 0,
        // giving 0x3C00.
        int exponent = (singleBits >> 23 & 0xFF) - 112;
        int mantissa = singleBits & 0x007FFFFF;

        if (exponent <= 0)
        {
            // Values below half the smallest subnormal become a zero with the sign kept.
            if (exponent < -10)
            {
                return (ushort)sign;
            }
            mantissa |= 0x00800000;
            int shift = 14 - exponent;
            // Adds just under half a unit plus the bit that survives the shift, which rounds to
            // nearest with ties to even.
            int halfway = (1 << shift - 1) - 1;
            int odd = mantissa >> shift & 1;
            mantissa = mantissa + halfway + odd >> shift;
            return (ushort)(sign | mantissa);
        }

        // 143 comes from a single exponent of 255, meaning infinity or NaN.
        if (exponent == 143)
        {
            if (mantissa == 0)
            {
                return (ushort)(sign | 0x7C00);
            }
            mantissa >>= 13;
            // Forces a mantissa bit on so that a NaN whose payload is lost in the shift does not
            // turn into infinity.
            return (ushort)(sign | 0x7C00 | mantissa | (mantissa == 0 ? 1 : 0));
        }

        // Rounds at bit 13 with ties to even. A carry into bit 23 means the value rounded up to
        // the next power of two.
        mantissa = mantissa + 0x0FFF + (mantissa >> 13 & 1);
        if ((mantissa & 0x00800000) != 0)
        {
            mantissa = 0;
            exponent++;
        }
        // Throws for values beyond 65504 after rounding, including a round-up from just below the
        // next power of two.
        if (exponent > 30)
        {
            throw new ArithmeticException(StringResolver.ResolveString(-1973204394));
        }
        return (ushort)(sign | exponent << 10 | mantissa >> 13);
    }

    public unsafe float ToSingle()
    {
        int singleBits = HalfToSingleBits(bits);
        return *(float*)&singleBits;
    }

    private int HalfToSingleBits(ushort halfBits)
    {
        int sign = halfBits >> 15 & 1;
        int exponent = halfBits >> 10 & 0x1F;
        int mantissa = halfBits & 0x03FF;

        if (exponent == 0)
        {
            if (mantissa == 0)
            {
                return sign << 31;
            }
            // Normalizes a subnormal half into a normal single. For 0x0001 the loop runs ten
            // times, giving 2^-24.
            while ((mantissa & 0x0400) == 0)
            {
                mantissa <<= 1;
                exponent--;
            }
            exponent++;
            mantissa &= ~0x0400;
        }
        else if (exponent == 31)
        {
            if (mantissa == 0)
            {
                return sign << 31 | 0x7F800000;
            }
            return sign << 31 | 0x7F800000 | mantissa << 13;
        }

        // For 0x3C00: 15+112=127, so the result is 0x3F800000, which is 1.0f.
        exponent += 112;
        mantissa <<= 13;
        return sign << 31 | exponent << 23 | mantissa;
    }

    public static explicit operator Half16(float value)
    {
        return new Half16(value);
    }

    /// <summary>
    /// Goes through float, so the value is rounded twice.
    /// </summary>
    public static explicit operator Half16(double value)
    {
        return new Half16((float)value);
    }

    public static implicit operator float(Half16 value)
    {
        return value.ToSingle();
    }

    public static implicit operator double(Half16 value)
    {
        // Exact, because every half value is representable as a float.
        return value.ToSingle();
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(StringResolver.ResolveString(-1973204413), bits);
    }

    public void Read(BinaryReader reader)
    {
        bits = reader.ReadUInt16();
    }

    public void Write(BinaryWriter writer)
    {
        writer.Write(bits);
    }

    public bool Equals(Half16 other)
    {
        // Negative patterns are remapped so that bit order follows numeric order. -0 maps to 0 and
        // 0x8001 maps to -1. Patterns one step apart count as equal.
        short otherBits = (short)other.bits;
        short ownBits = (short)bits;
        if (otherBits < 0)
        {
            otherBits = (short)(0x8000 - otherBits);
        }
        if (ownBits < 0)
        {
            ownBits = (short)(0x8000 - ownBits);
        }
        short difference = Math.Abs((short)(otherBits - ownBits));
        return difference <= 1;
    }

    public int CompareTo(Half16 other)
    {
        // Uses float ordering, where NaN sorts below every number and equals another NaN.
        return ((float)this).CompareTo((float)other);
    }

    public override string ToString()
    {
        return ToSingle().ToString();
    }

    public string ToString(string format, IFormatProvider formatProvider)
    {
        return ToSingle().ToString(format, formatProvider);
    }

    public static Half16 Parse(string s)
    {
        return (Half16)float.Parse(s);
    }

    public static Half16 Parse(string s, NumberStyles style, IFormatProvider provider)
    {
        return (Half16)float.Parse(s, style, provider);
    }

    public static bool TryParse(string s, out Half16 result)
    {
        float value;
        bool parsed = float.TryParse(s, out value);
        // On failure float.TryParse yields 0, so the result is zero. A parsed value beyond the
        // half range also gives zero and returns false.
        return TryConvert(value, out result) && parsed;
    }

    public static bool TryParse(string s, NumberStyles style, IFormatProvider provider, out Half16 result)
    {
        float value;
        bool parsed = float.TryParse(s, style, provider, out value);
        return TryConvert(value, out result) && parsed;
    }

    /// <summary>
    /// Narrows a float to a half; a value beyond the half range gives zero and false.
    /// </summary>
    private static bool TryConvert(float value, out Half16 result)
    {
        try
        {
            result = (Half16)value;
            return true;
        }
        catch (ArithmeticException)
        {
            result = default(Half16);
            return false;
        }
    }

    public static byte[] GetBytes(Half16 value)
    {
        // BitConverter follows the machine byte order, while BinaryWriter always writes
        // little-endian.
        return BitConverter.GetBytes(value.bits);
    }

    public static Half16 FromBytes(byte[] value, int startIndex)
    {
        Half16 result;
        // startIndex must leave two bytes; otherwise BitConverter throws.
        result.bits = BitConverter.ToUInt16(value, startIndex);
        return result;
    }
}
