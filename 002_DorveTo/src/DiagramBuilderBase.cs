using System.Collections.Generic;

/// <summary>
/// A triangulation algorithm: it turns a set of vertices into the Delaunay triangulation of their
/// convex hull, which the constraint step then cuts to the segments and holes.
/// </summary>
internal abstract class DiagramBuilderBase
{
    public abstract IEntityCatalog ComputeConvexHull(IList<ScaledPoint> points, ProviderPair providers);
}
