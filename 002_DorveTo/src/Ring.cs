/// <summary>
/// A face of the diagram built over a mesh: the vertex it grows around, one of the edge nodes that
/// bound it, and its number; the shared empty face (Empty) has number -1.
/// </summary>
internal sealed class Ring
{
    internal static readonly Ring Empty = new Ring(null) { id = -1 };

    internal int id;
    internal LayoutNode edge;

    public Ring(Point2D4 anchor)
    {
        Anchor = anchor;
    }

    public Point2D4 Anchor { get; set; }

    public ScaledPoint Vertex => (ScaledPoint)Anchor;

    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    public LayoutNode Edge
    {
        get { return edge; }
        set { edge = value; }
    }

    public int GetId() => id;

    public LayoutNode GetEdge() => edge;
}
