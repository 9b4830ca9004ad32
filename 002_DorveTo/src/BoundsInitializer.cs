/// <summary>
/// Builds the graph through the base builder, includes the triangle source's extent in the given
/// bounds, then walks the reverse edges and projects each child-to-parent segment that has an
/// endpoint outside the bounds.
/// </summary>
internal sealed class BoundsInitializer : GraphBuilder
{
    public BoundsInitializer(
        ITriangleSource triangleSource,
        Bounds bounds,
        IGeometryBuilder geometryBuilder,
        IGeometryCalculator geometryCalculator) : base(triangleSource, geometryBuilder, geometryCalculator, true)
    {
        bounds.Include(triangleSource.Extent);
        ClipToBounds(bounds);
    }

    private void ClipToBounds(Bounds bounds)
    {
        Point2D4 start = default, end = default;

        foreach (LayoutNode node in ReverseEdges)
        {
            SegmentNode from = node.item;
            start = from;

            SegmentNode to = node.parent.item;
            end = to;

            // Segments with both endpoints inside the bounds need no projection and are skipped.
            if (!bounds.IsOutside(start) && !bounds.IsOutside(end))
            {
                continue;
            }

            GeometryMath.ProjectSegmentToBounds(bounds, start, end, ref end);
        }
    }
}
