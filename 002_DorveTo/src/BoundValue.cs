/// <summary>
/// Holds a fixed value together with the node kind chosen at construction, and GetKind reports that
/// kind.
/// </summary>
internal class BoundValue : ObjectNode
{
    private readonly object _value;
    private readonly NodeKind _kind;

    public BoundValue(object value, NodeKind kind)
    {
        _value = value;
        _kind = kind;
    }

    public object Value
    {
        get { return _value; }
    }

    public override NodeKind GetKind()
    {
        return _kind;
    }
}
