/*
 * Small numeric helpers with no shared state: a digit counter for unsigned 64-bit values, a hex
 * digit mapper, null-aware min and max, and a tolerance-based equality test for doubles. Each
 * result depends only on the arguments.
 */
using System;

internal static class NumericHelpers
{
    /// <summary>
    /// Counts decimal digits by comparing against powers of ten rather than dividing, and zero
    /// returns 1. Example: 12345 fails the first test, then passes 10, 100, 1000 and 10000 but not
    /// 100000, so it returns 5. ulong.MaxValue passes every test and returns 20.
    /// </summary>
    public static int CountDigits(ulong x)
    {
        // Values with 11 or more digits take this branch, so the chain below only ever sees
        // numbers under 10^10.
        if (x >= 10000000000ul)
        {
            if (x >= 100000000000ul)
            {
                if (x >= 1000000000000ul)
                {
                    if (x >= 10000000000000ul)
                    {
                        if (x >= 100000000000000ul)
                        {
                            if (x >= 1000000000000000ul)
                            {
                                if (x >= 10000000000000000ul)
                                {
                                    if (x >= 100000000000000000ul)
                                    {
                                        if (x >= 1000000000000000000ul)
                                        {
                                            if (x >= 10000000000000000000ul)
                                            {
                                                return 20;
                                            }
                                            return 19;
                                        }
                                        return 18;
                                    }
                                    return 17;
                                }
                                return 16;
                            }
                            return 15;
                        }
                        return 14;
                    }
                    return 13;
                }
                return 12;
            }
            return 11;
        }
        if (x >= 10ul)
        {
            if (x >= 100ul)
            {
                if (x >= 1000ul)
                {
                    if (x >= 10000ul)
                    {
                        if (x >= 100000ul)
                        {
                            if (x >= 1000000ul)
                            {
                                if (x >= 10000000ul)
                                {
                                    if (x >= 100000000ul)
                                    {
                                        if (x >= 1000000000ul)
                                        {
                                            return 10;
                                        }
                                        return 9;
                                    }
                                    return 8;
                                }
                                return 7;
                            }
                            return 6;
                        }
                        return 5;
                    }
                    return 4;
                }
                return 3;
            }
            return 2;
        }
        return 1;
    }

    /// <summary>
    /// Maps 0..9 to '0'..'9' and 10..15 to 'a'..'f', so 11 gives 'b'. The range is not checked, and
    /// a negative value or one above 15 gives a character outside these digits.
    /// </summary>
    public static char ToHexDigit(int n)
    {
        if (n <= 9)
            return (char)(n + '0');
        return (char)(n - 10 + 'a');
    }

    /// <summary>
    /// Null counts as absent, not as smallest: MinNullable(null, 3) is 3, and only two nulls give
    /// null.
    /// </summary>
    public static int? MinNullable(int? x, int? y)
    {
        if (!x.HasValue)
            return y;

        if (!y.HasValue)
            return x;

        return Math.Min(x.GetValueOrDefault(), y.GetValueOrDefault());
    }

    public static int? MaxNullable(int? x, int? y)
    {
        if (!x.HasValue)
            return y;

        if (!y.HasValue)
            return x;

        return Math.Max(x.GetValueOrDefault(), y.GetValueOrDefault());
    }

    /// <summary>
    /// Follows the same null rule as the int overload. When both values are present, Math.Max
    /// returns NaN if either is NaN.
    /// </summary>
    public static double? MaxNullable(double? x, double? y)
    {
        if (!x.HasValue)
            return y;

        if (!y.HasValue)
            return x;

        return Math.Max(x.GetValueOrDefault(), y.GetValueOrDefault());
    }

    public static bool AreApproximatelyEqual(
        double a,
        double b)
    {
        // The exact match is tested first so that equal infinities return true; for them a - b
        // would be NaN and the tolerance test would fail.
        if (a == b)
            return true;

        /* this computes an epsilon that is proportional to the combined magnitudes of
         * a and b with an extra added term of 10 in case these magnitudes are 0 */

        var epsilon = (Math.Abs(a) + Math.Abs(b) + 10.0) * 2.220446049250313e-16;

        /* returning true if the difference between a and b (i.e., delta)
         * is within this newly computed epsilon */

        var delta = a - b;
        // Both bounds are strict, so a difference exactly equal to epsilon counts as unequal, and
        // NaN fails both. Example: a = 1 and b = 1 + 1e-15 give epsilon about 2.66e-15 and delta
        // about -1e-15, so the result is true. a = 0 and b = 1e-14 give epsilon about 2.2e-15, so
        // the result is false.
        return ((-epsilon < delta) && (epsilon > delta));
    }
}
