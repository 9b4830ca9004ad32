/// <summary>
/// Turns the sentinel -1 into null and returns every other integer unchanged as a nullable value.
/// </summary>
internal static class Sentinels
{
    public static readonly int NullSentinel = -1;

    public static int? ToNullable(int limitedInteger)
    {
        if (limitedInteger == NullSentinel)
        {
            return null;
        }
        else
        {
            return limitedInteger;
        }
    }
}
