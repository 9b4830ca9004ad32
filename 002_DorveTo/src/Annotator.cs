using System;

/// <summary>
/// The quality step of the triangulation, which would refine the mesh to a minimum angle or a
/// maximum area. Without a quality style the mesh is left as the constraint step made it; a
/// refinement that adds vertices is not available, and asking for one fails.
/// </summary>
internal sealed class Annotator
{
    private readonly ITriangleSource source;
    private readonly ProviderPair providers;

    public Annotator(ITriangleSource source, ProviderPair providers)
    {
        this.source = source;
        this.providers = providers;
    }

    public void ApplyStyle(Style2 style, bool delaunay)
    {
        if (style == null)
        {
            return;
        }
        throw new NotSupportedException("Refining a triangulation to a quality style is not available.");
    }
}
