using System.Collections.Generic;

/// <summary>
/// Makes a mesh of triangles that are already known: the collection's vertices, numbered in
/// order, with the given triangles over them, then its segments and holes as the triangulation's
/// constraint step takes them.
/// </summary>
internal static class MeshFactory
{
    public static IEntityCatalog Create(IItemCollection input, IEnumerable<IScalarSettings> triangles)
    {
        // No providers, as for the default triangulation that SurfaceExtractor runs.
        ITriangleSource source = new ITriangleSource(null);
        source.Load(input.GetFirstItems(), triangles);
        new Bindings(source, null).Apply(input, null);
        return source;
    }
}
