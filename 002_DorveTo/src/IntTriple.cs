/// <summary>
/// Keeps three integers that are fixed once the constructor has run, because the setters are
/// private.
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
        var returnValue = this.count;
        return returnValue;
    }

    private void SetCount(int value)
    {
        this.count = value;
    }

    public int GetCapacity()
    {
        var returnValue = this.capacity;
        return returnValue;
    }

    private void SetCapacity(int value)
    {
        this.capacity = value;
    }

    public int GetLimit()
    {
        var returnValue = this.limit;
        return returnValue;
    }

    private void SetLimit(int value)
    {
        this.limit = value;
    }
}
