/// <summary>
/// Holds three integers, count, capacity and limit, which are assigned only in the constructor
/// through private setters and then exposed read-only by getters as an IValueSource. No check
/// relates the three values, so any combination of ints is accepted.
/// </summary>
internal sealed class IntTriple : IValueSource
{
    private int count;

    private int capacity;

    private int limit;

    public IntTriple(int count, int capacity, int limit)
    {
        this.SetCount(count);
        this.SetCapacity(capacity);
        this.SetLimit(limit);
    }

    public int GetCount()
    {
        return this.count;
    }

    private void SetCount(int value)
    {
        this.count = value;
    }

    public int GetCapacity()
    {
        return this.capacity;
    }

    private void SetCapacity(int value)
    {
        this.capacity = value;
    }

    public int GetLimit()
    {
        return this.limit;
    }

    private void SetLimit(int value)
    {
        this.limit = value;
    }
}
