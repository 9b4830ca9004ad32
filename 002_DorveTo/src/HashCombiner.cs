/// <summary>
/// Combines the hash codes of a value's parts into one, in order, so that equal values hash
/// alike and swapped parts usually don't.
/// </summary>
internal static class HashCombiner
{
    private static int Mix(int hash, object part)
    {
        unchecked
        {
            return hash * 31 + (part == null ? 0 : part.GetHashCode());
        }
    }

    public static int Combine<T1>(T1 a) => Mix(17, a);

    public static int Combine<T1, T2>(T1 a, T2 b) => Mix(Combine(a), b);

    public static int Combine<T1, T2, T3>(T1 a, T2 b, T3 c) => Mix(Combine(a, b), c);

    public static int Combine<T1, T2, T3, T4>(T1 a, T2 b, T3 c, T4 d) => Mix(Combine(a, b, c), d);
}
