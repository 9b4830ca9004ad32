/// <summary>
/// Provides the implementation of a 128-bit signed integer.
/// </summary>
internal struct Int128
{
    /// <summary>
    /// The upper 64 bits of the 128-bit value.
    /// </summary>
    private long hi;

    /// <summary>
    /// The lower 64 bits of the 128-bit value.
    /// </summary>
    private ulong lo;

    /// <summary>
    /// Creates an instance of the Int128 Structure.
    /// </summary>
    /// <param name="value">A long value, sign-extended into the upper 64 bits.</param>
    public Int128(long value)
    {
        // Sign extension: -1 becomes hi = -1, lo = 0xFFFFFFFFFFFFFFFF; 5 becomes hi = 0, lo = 5.
        lo = (ulong)value;
        if (value < 0)
        {
            hi = -1;
        }
        else
        {
            hi = 0;
        }
    }

    /// <summary>
    /// Creates an instance of the Int128 Structure.
    /// </summary>
    /// <param name="hi">A long value representing the upper 64 bits of the 128-bit value.</param>
    /// <param name="lo">A ulong value representing the lower 64 bits of the 128-bit value.</param>
    public Int128(long hi, ulong lo)
    {
        this.lo = lo;
        this.hi = hi;
    }

    /// <summary>
    /// Creates an instance of the Int128 Structure.
    /// </summary>
    /// <param name="int128Target">Another Int128 instance to act as the value for the instance.</param>
    public Int128(Int128 int128Target)
    {
        hi = int128Target.hi;
        lo = int128Target.lo;
    }

    /// <summary>
    /// Gets whether the value is negative.
    /// </summary>
    /// <returns>True if the value is less than zero.</returns>
    public bool IsNegative()
    {
        ref var target = ref this;
        return target.hi < 0;
    }

    /// <summary>
    /// Compares the two 128-bit integer instances and returns true if both instances represent the same value.
    /// </summary>
    /// <param name="lhsInt64Chart">An instance to compare to rhsInt64Chart.</param>
    /// <param name="rhsInt64Chart">An instance to compare to lhsInt64Chart.</param>
    /// <returns>True if both instances represent the same value.</returns>
    public static bool operator ==(Int128 lhsInt64Chart, Int128 rhsInt64Chart)
    {
        if ((object)lhsInt64Chart == (object)rhsInt64Chart)
        {
            return true;
        }
        if ((object)lhsInt64Chart == null || (object)rhsInt64Chart == null)
        {
            return false;
        }
        return lhsInt64Chart.hi == rhsInt64Chart.hi && lhsInt64Chart.lo == rhsInt64Chart.lo;
    }

    /// <summary>
    /// Compares the two 128-bit integer instances and returns true if either instance doesn't represent the same value as the other.
    /// </summary>
    /// <param name="lhsInt64Chart">An instance to compare to rhsInt64Chart.</param>
    /// <param name="rhsInt64Chart">An instance to compare to lhsInt64Chart.</param>
    /// <returns>True if each instance doesn't represent the same value as the other.</returns>
    public static bool operator !=(Int128 lhsInt64Chart, Int128 rhsInt64Chart)
    {
        return !(lhsInt64Chart == rhsInt64Chart);
    }

    /// <summary>
    /// Compares the given value to the current instance and if they both represent the same value it returns <c>true</c>.
    /// </summary>
    /// <param name="arg">The object to compare the current Int128 instance to.</param>
    /// <returns><c>true</c> if <paramref name="arg"/> and this Int128 have the same value.</returns>
    public override bool Equals(object arg)
    {
        if (arg == null || !(arg is Int128))
        {
            return false;
        }
        Int128 int128 = (Int128)arg;
        return int128.hi == this.hi && int128.lo == this.lo;
    }

    /// <summary>
    /// Gets the hashcode of this instance, which is the bitwise xor of the hashcodes of the member fields.
    /// </summary>
    /// <returns>The hashcode of this instance.</returns>
    public override int GetHashCode()
    {
        ref var target = ref this;
        return target.hi.GetHashCode() ^ target.lo.GetHashCode();
    }

    /// <summary>
    /// Compares one Int128 instance to another Int128 instance and returns true if the LHS instance has a higher value than the RHS instance.
    /// </summary>
    /// <param name="lhs">An instance to compare to rhs.</param>
    /// <param name="rhs">An instance to compare to lhs.</param>
    /// <returns>True if lhs has a higher value .</returns>
    public static bool operator >(Int128 lhs, Int128 rhs)
    {
        // hi is compared signed and lo unsigned, which orders two's complement values correctly.
        // For example, hi = -1, lo = 0xFFFFFFFFFFFFFFFF is -1 and sorts below hi = 0, lo = 0.
        if (lhs.hi == rhs.hi)
        {
            return lhs.lo > rhs.lo;
        }
        return lhs.hi > rhs.hi;
    }

    /// <summary>
    /// Compares one Int128 instance to another Int128 instance and returns true if the LHS instance has a lower value than the RHS instance.
    /// </summary>
    /// <param name="lhs">An instance to compare to rhs.</param>
    /// <param name="rhs">An instance to compare to lhs.</param>
    /// <returns>True if lhs has a lower value.</returns>
    public static bool operator <(Int128 lhs, Int128 rhs)
    {
        if (lhs.hi == rhs.hi)
        {
            return lhs.lo < rhs.lo;
        }
        return lhs.hi < rhs.hi;
    }

    /// <summary>
    /// Increments one Int128 instance's value based on the value of a second Int128 instance.
    /// </summary>
    /// <param name="lhs">The Int128 instance to increment.</param>
    /// <param name="rhs">An instance to increment lhs by.</param>
    /// <returns>lhs after its value is incremented by rhs.</returns>
    public static Int128 operator +(Int128 lhs, Int128 rhs)
    {
        lhs.hi += rhs.hi;
        // The low halves wrap modulo 2^64. A result smaller than an addend means a carry: lo =
        // 0xFFFFFFFFFFFFFFFF plus 1 gives 0, and 0 < 1, so hi gains 1.
        lhs.lo += rhs.lo;
        if (lhs.lo < rhs.lo)
        {
            lhs.hi++;
        }
        return lhs;
    }

    /// <summary>
    /// Decrements one Int128 instance based on the value of a second Int128 instance.
    /// </summary>
    /// <param name="lhs">The Int128 instance to decrement.</param>
    /// <param name="rhs">The Int128 instance used to decrement lhs.</param>
    /// <returns>lhs after its value is decremented by rhs.</returns>
    public static Int128 operator -(Int128 lhs, Int128 rhs)
    {
        return lhs + -rhs;
    }

    /// <summary>
    /// Gets the negative of an Int128 instance.
    /// </summary>
    /// <param name="target">An instance to get the negative value of.</param>
    /// <returns>The negative of the instance.</returns>
    public static Int128 operator -(Int128 target)
    {
        // Two's complement negation is ~x + 1. When lo is 0, ~lo + 1 wraps to 0 and carries into
        // hi, giving -hi. Otherwise there is no carry and only lo gets the +1.
        if (target.lo == 0)
        {
            return new Int128(-target.hi, 0);
        }
        return new Int128(~target.hi, ~target.lo + 1);
    }

    /// <summary>
    /// Explicitly converts an instance to a double.
    /// </summary>
    /// <param name="target">An instance to convert.</param>
    /// <returns>The value of target as a double.</returns>
    public static explicit operator double(Int128 target)
    {
        // 18446744073709551616.0 is 2^64, the weight of the high half. Values beyond 53
        // significant bits lose precision.
        if (target.hi >= 0)
        {
            return (double)target.lo + target.hi * 18446744073709551616.0;
        }
        // With lo zero, the value is exactly hi times 2^64.
        if (target.lo == 0)
        {
            return target.hi * 18446744073709551616.0;
        }
        return -(double)(~target.lo + ~target.hi * 18446744073709551616.0);
    }

    /// <summary>
    /// Multiplies the value of two 64-bit integers.
    /// </summary>
    /// <param name="left">The multiplicand in the multiplication.</param>
    /// <param name="right">The multiplier in the multiplication.</param>
    /// <returns>The product of the two 64-bit integers.</returns>
    public static Int128 Multiply(long left, long right)
    {
        // True when exactly one operand is negative. The magnitudes are multiplied and the result
        // is negated at the end.
        bool isOverflow = ((left < 0) == (right < 0)) ?
            false : true;

        if (left < 0) { left = -left; }
        if (right < 0) { right = -right; }

        // Operands are split into 32-bit halves so each partial product fits in 64 bits.
        ulong lh = ((ulong)left >> 32);
        ulong ll = ((ulong)left & 0xFFFFFFFF);

        ulong rh = ((ulong)right >> 32);
        ulong rl = ((ulong)right & 0xFFFFFFFF);
        ulong h = lh * rh;

        ulong x = ll * rl;
        ulong yz = lh * rl + ll * rh;
        // The upper 32 bits of the middle terms belong to the high half, and their lower 32 bits
        // are shifted into the low half below.
        long yzOverflow = (long)(yz >> 32);

        long hi = (long)h + yzOverflow;
        ulong lo = (x + (yz << 32));

        // A wrapped low sum means a carry into hi. Example: 2^32 times 2^32 gives lh = rh = 1 and
        // the rest zero, so hi = 1, lo = 0, which is 2^64.
        if (lo < x) { hi++; }

        Int128 returnValue = (new Int128(hi, lo));
        return isOverflow ? -returnValue : returnValue;
    }
}
