/// <summary>
/// Encapsulates a reference to a NodeStorage, but also includes an index (0 or 1) into its paired arrays.
/// </summary>
internal struct NodeSlot
{
    /// <summary>
    /// The storage that owns the paired arrays; ToString handles a null here as a slot without
    /// storage.
    /// </summary>
    internal NodeStorage Node;
    /// <summary>
    /// Index into the storage's pairs, expected to be 0 or 1, since every access uses Side or 1 -
    /// Side (and 2 + Side or 3 - Side for Segments).
    /// </summary>
    internal int Side;

    public NodeStorage GetNode()
    {
        return Node;
    }

    public override string ToString()
    {
        if (Node == null)
            return StringResolver.ResolveString(-1973034238);

        return string.Format(StringResolver.ResolveString(-1973034223), Node.HashValue);
    }

    /// <summary>
    /// Writes this slot, with Side toggled, into result and leaves this slot unchanged.
    /// </summary>
    public void CopyFlippedTo(ref NodeSlot result)
    {
        result.Node = Node;
        result.Side = 1 - Side;
    }

    public void Flip()
    {
        Side = 1 - Side; // Toggle between 0 and 1.
    }

    public void ReadPeer(ref NodeSlot result)
    {
        result = Node.Entries[Side];
    }

    internal void ReadPeer(ref Cursor2 result)
    {
        result = Node.Cursors[Side];
    }

    public void ReadOpposite(ref NodeSlot result)
    {
        result = Node.Entries[1 - Side];
    }

    /// <summary>
    /// Replaces this slot itself with the entry stored on the other side of its node, so repeated
    /// calls walk from node to node.
    /// </summary>
    public void ReadOpposite()
    {
        this = Node.Entries[1 - Side];
    }

    public ScaledPoint GetData()
    {
        return Node.Segments[Side];
    }

    public ScaledPoint GetOppositeData()
    {
        return Node.Segments[1 - Side];
    }

    internal void SetData(ScaledPoint value)
    {
        Node.Segments[Side] = value;
    }

    internal void SetOppositeData(ScaledPoint value)
    {
        Node.Segments[1 - Side] = value;
    }

    /// <summary>
    /// Segments is read at indices 0 to 3: 0 and 1 through Side, 2 and 3 through the shifted and
    /// mirrored accessors; for example Side 0 reads index 2 shifted and 3 mirrored, and Side 1
    /// reads 3 and 2.
    /// </summary>
    internal ScaledPoint GetShiftedData()
    {
        return Node.Segments[2 + Side];
    }

    internal ScaledPoint GetMirroredData()
    {
        return Node.Segments[3 - Side];
    }

    internal void SetShiftedData(ScaledPoint value)
    {
        Node.Segments[2 + Side] = value;
    }

    internal void SetMirroredData(ScaledPoint value)
    {
        Node.Segments[3 - Side] = value;
    }

    /// <summary>
    /// Links both ways, so reading the peer from either slot returns the other; because NodeSlot is
    /// a struct, the stored values are the slots as they are at this call.
    /// </summary>
    internal void Attach(ref NodeSlot other)
    {
        Node.Entries[Side] = other;
        other.Node.Entries[other.Side] = this;
    }

    /// <summary>
    /// Changes only the node of the stored peer entry; that entry's Side and the peer's own
    /// back-link stay as they were.
    /// </summary>
    internal void SetPeerNode(NodeStorage node)
    {
        Node.Entries[Side].Node = node;
    }

    internal bool IsSameSlot(NodeSlot other)
    {
        if (Node != other.Node)
            return false;

        return Side == other.Side;
    }

    internal void SetPeerInfo(DataInfo info)
    {
        Node.Cursors[Side].Mesh = info;
    }

    /// <summary>
    /// Returns true if the first entry of the storage has no node set.
    /// </summary>
    internal static bool IsUnlinked(NodeStorage storage)
    {
        var tmp = storage;
        // Only entry 0 is checked, while Unlink clears both entries.
        return tmp.Entries[0].Node == null;
    }

    /// <summary>
    /// Makes the above result true.
    /// </summary>
    internal static void Unlink(NodeStorage storage)
    {
        storage.Entries[0].Node = null;
        storage.Entries[1].Node = null;
    }
}
