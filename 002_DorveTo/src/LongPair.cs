/// <summary>
/// Struct of two private 64-bit integers, sixteen bytes in all.
/// </summary>
internal struct LongPair
{
    private long first;
    private long second;
}
