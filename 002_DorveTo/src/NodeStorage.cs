internal sealed class NodeStorage : IFeatureSource, IValueSource
{
    internal int HashValue;
    internal NodeSlot[] Entries;
    internal ScaledPoint[] Segments;
    internal Cursor2[] Cursors;
    internal int Position;

    public NodeStorage()
    {
        this.Segments = new ScaledPoint[4];
        this.Position = 0;
        this.Entries = new NodeSlot[2];
        this.Cursors = new Cursor2[2];
    }

    public int GetCount()
    {
        return this.Segments[0].Index;
    }

    public int GetCapacity()
    {
        return this.Segments[1].Index;
    }

    public int GetLimit()
    {
        return this.Position;
    }

    public ScaledPoint GetFeature(int index)
    {
        return this.Segments[index];
    }

    public IScalarSettings GetLayer(int index)
    {
        if (this.Cursors[index].Mesh.Id == -1)
        {
            return null;
        }

        return this.Cursors[index].Mesh;
    }

    public override int GetHashCode()
    {
        return this.HashValue;
    }

    public override string ToString()
    {
        return string.Format(StringResolver.ResolveString(-1973034191), this.HashValue);
    }
}
