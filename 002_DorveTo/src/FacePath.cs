using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// The vertex indices of one face of a polygon mesh, in walk order.
/// </summary>
internal sealed class FacePath : ReadOnlyCollection<int>
{
    public FacePath(IEnumerable<int> indices)
        : base(indices.ToList())
    {
    }
}
