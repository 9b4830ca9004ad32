using System;

/// <summary>
/// Clamping and binomial coefficients.
/// </summary>
internal static class CombinatoricsHelper
{
    /// <summary>
    /// The value, held within [min, max].
    /// </summary>
    public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
    {
        if (value.CompareTo(min) < 0)
        {
            return min;
        }

        return value.CompareTo(max) > 0 ? max : value;
    }

    /// <summary>
    /// The number of ways to choose k of n; 0 when k is outside [0, n].
    /// </summary>
    public static long Binomial(int n, int k)
    {
        if (k < 0 || k > n)
        {
            return 0;
        }

        k = Math.Min(k, n - k);
        long result = 1;
        for (var i = 1; i <= k; i++)
        {
            result = result * (n - k + i) / i;
        }

        return result;
    }
}
