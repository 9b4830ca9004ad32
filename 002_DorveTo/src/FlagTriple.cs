/// <summary>
/// Three flags, fixed at construction.
/// </summary>
internal sealed class FlagTriple
{
    private readonly bool first;

    private readonly bool second;

    private readonly bool third;

    public FlagTriple(bool first, bool second, bool third)
    {
        this.first = first;
        this.second = second;
        this.third = third;
    }

    public bool GetFirst()
    {
        return this.first;
    }

    public bool GetSecond()
    {
        return this.second;
    }

    public bool GetThird()
    {
        return this.third;
    }
}
