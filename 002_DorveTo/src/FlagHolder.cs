/// <summary>
/// Unsafe struct carrying one four-byte inline buffer, reached through pointers or fixed.
/// </summary>
internal unsafe struct FlagHolder
{
    internal fixed byte Flag[4];
}
