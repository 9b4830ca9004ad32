/// <summary>
/// An array kept in place by its owner's field: null until a value is set.
/// </summary>
internal struct ByteCache<T>
{
    private T[] value;

    public T[] GetValue() => this.value;

    public void SetValue(T[] newValue)
    {
        this.value = newValue;
    }
}
