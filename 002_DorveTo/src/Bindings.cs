using System.Collections.Generic;

/// <summary>
/// The constraint step of the triangulation: it takes the collection's segments (free edges and
/// the edges of its contours) into the mesh and cuts away the holes and, unless the options keep
/// the convex hull, everything outside the segments. Segment ends are matched to the mesh vertices
/// by place; a segment whose end is no vertex is left out.
/// </summary>
internal sealed class Bindings
{
    private readonly ITriangleSource source;
    private readonly ProviderPair providers;

    public Bindings(ITriangleSource source, ProviderPair providers)
    {
        this.source = source;
        this.providers = providers;
    }

    public void Apply(IItemCollection items, FlagState flags)
    {
        List<(int, int)> segments = new List<(int, int)>();
        foreach (IFeatureSource segment in items.GetSecondItems())
        {
            int start = source.FindVertex(segment.GetFeature(0));
            int end = source.FindVertex(segment.GetFeature(1));
            if (start >= 0 && end >= 0)
            {
                segments.Add((start, end));
            }
        }
        // The third flag keeps the convex hull; without options the hull is cut to the segments.
        bool keepHull = flags != null && flags.GetIsVisible();
        source.ApplyConstraints(segments, items.GetThirdItems(), keepHull);
    }
}
