/// <summary>
/// Triangulates a point set into a triangle catalog (Delaunay, by incremental insertion).
/// </summary>
internal interface ITriangulator
{
    IEntityCatalog ComputeLayout(System.Collections.Generic.IList<ScaledPoint> points, ProviderPair providerPair);
}
