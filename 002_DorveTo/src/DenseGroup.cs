using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The groups of neighbouring samples that Filter.GetDenseGroup found, each a run of at least two
/// samples.
/// </summary>
internal sealed class DenseGroup
{
    private readonly List<List<Point2>> groups;

    public DenseGroup(List<List<Point2>> groups)
    {
        this.groups = groups;
    }

    public IReadOnlyList<IReadOnlyList<Point2>> GetGroups()
    {
        return groups;
    }

    /// <summary>Every sample that belongs to some group.</summary>
    public IEnumerable<Point2> GetGroupsAllValues()
    {
        return groups.SelectMany(group => group);
    }
}
