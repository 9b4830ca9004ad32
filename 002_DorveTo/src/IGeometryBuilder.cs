/// <summary>
/// Builds geometry on a grid sized by columns, rows and depth, turning coordinates into SegmentNode
/// values and pairing a node with a Ring to form a LayoutNode.
/// </summary>
interface IGeometryBuilder {
    void SetGridSize(int columns, int rows, int depth);
    void Reset();
    SegmentNode CreateNode(double x, double y);
    LayoutNode CreateShape(SegmentNode node, Ring ring);
    Ring ResolveStyle(ScaledPoint point);
}
