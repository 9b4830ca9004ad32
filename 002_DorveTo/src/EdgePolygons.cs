using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// The indices of the faces that share one edge of a polygon mesh.
/// </summary>
internal sealed class EdgePolygons : ReadOnlyCollection<int>
{
    public EdgePolygons(IEnumerable<int> indices)
        : base(indices.ToList())
    {
    }
}
