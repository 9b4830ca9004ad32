/// <summary>
/// A face of the diagram built over a mesh: the vertex it grows around, one of the edge nodes that
/// bound it, and its number; the shared empty face (botp) has number -1.
/// </summary>
internal sealed class Ring
{
    internal static readonly Ring botp = new Ring(null) { botq = -1 };

    internal int botq;
    internal LayoutNode bott;

    public Ring(Point2D4 anchor)
    {
        Anchor = anchor;
    }

    public Point2D4 Anchor { get; set; }

    public ScaledPoint Vertex => (ScaledPoint)Anchor;

    public int Scale
    {
        get { return botq; }
        set { botq = value; }
    }

    public LayoutNode Edge
    {
        get { return bott; }
        set { bott = value; }
    }

    public int botv() => botq;

    public LayoutNode GetEdge() => bott;
}
