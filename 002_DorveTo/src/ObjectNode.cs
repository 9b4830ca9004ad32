/// <summary>
/// A node of a binary (BSON) value tree: its kind, its parent and the size that the writer works
/// out before writing it.
/// </summary>
internal abstract class ObjectNode
{
    private ObjectNode parent;
    private int calculatedSize;

    public abstract NodeKind GetKind();

    public ObjectNode GetParent()
    {
        return parent;
    }

    public void SetParent(ObjectNode value)
    {
        parent = value;
    }

    public int GetCalculatedSize()
    {
        return calculatedSize;
    }

    public void SetCalculatedSize(int value)
    {
        calculatedSize = value;
    }
}
