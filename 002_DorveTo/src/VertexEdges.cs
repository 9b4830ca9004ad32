using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// The indices of the edges that meet at one vertex of a polygon mesh.
/// </summary>
internal sealed class VertexEdges : ReadOnlyCollection<int>
{
    public VertexEdges(IEnumerable<int> indices)
        : base(indices.ToList())
    {
    }
}
