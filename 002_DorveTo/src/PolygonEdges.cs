using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// The indices of the edges of one face of a polygon mesh.
/// </summary>
internal sealed class PolygonEdges : ReadOnlyCollection<int>
{
    public PolygonEdges(IEnumerable<int> indices)
        : base(indices.ToList())
    {
    }
}
