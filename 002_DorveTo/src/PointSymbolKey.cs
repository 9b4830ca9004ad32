internal sealed class PointSymbolKey
{
    public NodeSlot Slot;
    public ScaledPoint FirstItem;
    public ScaledPoint SecondItem;

    /// <summary>
    /// The hash uses only the node's HashValue, so keys on the same node share a bucket whatever
    /// their points.
    /// </summary>
    public override int GetHashCode()
    {
        return Slot.Node.HashValue;
    }

    public override string ToString()
    {
        return string.Format(StringResolver.ResolveString(-1973031669), (object)Slot.Node.HashValue);
    }
}
