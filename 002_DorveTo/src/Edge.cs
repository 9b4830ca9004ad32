/// <summary>
/// A constraint segment fed to the triangulation: its two end vertices and a boundary label. It
/// has no triangles of its own, so every layer lookup answers null.
/// </summary>
internal sealed class Edge : IFeatureSource, IValueSource
{
    private readonly ScaledPoint first;
    private readonly ScaledPoint second;
    private readonly int label;

    public Edge(ScaledPoint first, ScaledPoint second, int label)
    {
        this.first = first;
        this.second = second;
        this.label = label;
    }

    public int GetCount() => first.Index;

    public int GetCapacity() => second.Index;

    public int GetLimit() => label;

    public ScaledPoint GetFeature(int index)
    {
        if (index == 0)
        {
            return first;
        }
        if (index == 1)
        {
            return second;
        }
        throw new System.ArgumentOutOfRangeException(nameof(index));
    }

    public IScalarSettings GetLayer(int index) => null;
}
