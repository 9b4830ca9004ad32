/// <summary>
/// Next returns the stored uint then advances it by one; Current only reads it.
/// </summary>
internal sealed class Counter
{
    private uint value;

    public Counter(uint start)
    {
        value = start;
    }

    public uint Next()
    {
        uint current = value;
        value = current + 1u;
        return current;
    }

    public uint Current()
    {
        return value;
    }
}
