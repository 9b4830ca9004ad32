internal partial struct Pair<T0, T1>
{
    /// <summary>
    /// Both fields start at their type's default. Because this is a struct, the setters change only
    /// the variable they are called on, never a copy made elsewhere.
    /// </summary>
    private T0 first;
    private T1 second;

    public T0 GetFirst()
    {
        return this.first;
    }

    public void SetFirst(T0 value)
    {
        this.first = value;
    }

    public T1 GetSecond()
    {
        return this.second;
    }

    public void SetSecond(T1 value)
    {
        this.second = value;
    }
}
