/// <summary>
/// String-kind bound value with a read-only flag fixed at construction and a maximum length that
/// stays 0 until SetMaxLength is called.
/// </summary>
internal sealed class TypedSetting : BoundValue
{
    private int maxLength;
    private readonly bool isReadOnly;

    public TypedSetting(object value, bool isReadOnly) : base(value, NodeKind.String)
    {
        this.isReadOnly = isReadOnly;
    }

    public int GetMaxLength()
    {
        return maxLength;
    }

    public void SetMaxLength(int value)
    {
        maxLength = value;
    }

    public bool IsReadOnly()
    {
        return isReadOnly;
    }
}
