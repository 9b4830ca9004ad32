/// <summary>
/// Two four-byte inline buffers stored back to back, eight bytes in all.
/// </summary>
internal unsafe struct FlagPair
{
    internal fixed byte FirstFlag[4];
    internal fixed byte SecondFlag[4];
}
