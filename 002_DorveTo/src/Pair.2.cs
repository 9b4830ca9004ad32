/// <summary>
/// Mutable value type; copies are independent, so setting a field on a copy leaves the original
/// unchanged.
/// </summary>
internal struct Pair<TFirst, TSecond>
{
    private TFirst first;
    private TSecond second;

    public TFirst GetFirst()
    {
        return this.first;
    }

    public void SetFirst(TFirst value)
    {
        this.first = value;
    }

    public TSecond GetSecond()
    {
        return this.second;
    }

    public void SetSecond(TSecond value)
    {
        this.second = value;
    }
}
