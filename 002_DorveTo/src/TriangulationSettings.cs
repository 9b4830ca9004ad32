using System.Collections.Generic;

/// <summary>
/// The default triangulation algorithm: the Delaunay triangulation of the vertices, computed by
/// NetTopologySuite, held in an <see cref="ITriangleSource"/>.
/// </summary>
internal sealed class TriangulationSettings : DiagramBuilderBase
{
    public override IEntityCatalog ComputeConvexHull(IList<ScaledPoint> points, ProviderPair providers)
    {
        ITriangleSource source = new ITriangleSource(providers);
        source.Load(points);
        return source;
    }
}
