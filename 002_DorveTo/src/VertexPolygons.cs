using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// The indices of the faces that meet at one vertex of a polygon mesh.
/// </summary>
internal sealed class VertexPolygons : ReadOnlyCollection<int>
{
    public VertexPolygons(IEnumerable<int> indices)
        : base(indices.ToList())
    {
    }
}
