internal sealed class GeometryFactory2 : IGeometryBuilder
{
    /// <summary>
    /// Grid size and Reset have no effect. Each create call returns a new object and no state is
    /// kept.
    /// </summary>
    public void SetGridSize(int a, int b, int c)
    {
    }

    public void Reset()
    {
    }

    public SegmentNode CreateNode(double a, double b) => new SegmentNode(a, b, null);

    public LayoutNode CreateShape(SegmentNode a, Ring b) => new LayoutNode(a, b);

    public Ring ResolveStyle(ScaledPoint a) => new Ring((Point2D4) a);
}
