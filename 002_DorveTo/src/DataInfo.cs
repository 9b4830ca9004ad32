/// <summary>
/// Triangle record whose neighbours, edges and vertices are indexed 0 to 2. The width, height and
/// scale accessors read Priority, Rank and Score.
/// </summary>
internal sealed class DataInfo : IScalarSettings
{
    internal int Id;

    internal int Priority;

    internal Cursor2[] Neighbors;
    
    internal ScaledPoint[] Vertices;
    
    internal NodeSlot[] Edges;
    
    internal int Rank;

    internal double Score;

    internal bool Visited;

    public DataInfo()
    {
        this.Neighbors = new Cursor2[3];
        this.Edges = new NodeSlot[3];
        this.Vertices = new ScaledPoint[3];
    }

    public int GetWidth() => this.Priority;

    public void SetWidth(int value) => this.Priority = value;

    public int GetHeight() => this.Rank;

    public void SetHeight(int value) => this.Rank = value;

    public double GetScale() => this.Score;

    public void SetScale(double value) => this.Score = value;

    public ScaledPoint GetLayer(int triangleIndex) => this.Vertices[triangleIndex];

    public int MapIndex(int triangleIndex) => this.Vertices[triangleIndex].Index;

    /// <summary>
    /// A neighbour whose Id is -1 counts as absent and yields null.
    /// </summary>
    public IScalarSettings GetChild(int triangleIndex) =>
        this.Neighbors[triangleIndex].Mesh.Id == -1 ?
            null :
            this.Neighbors[triangleIndex].Mesh;

    /// <summary>
    /// Returns -1 for an absent neighbour instead of reading its Priority.
    /// </summary>
    public int ComputeOffset(int triangleIndex) =>
        this.Neighbors[triangleIndex].Mesh.Id == -1 ?
            -1 :
            this.Neighbors[triangleIndex].Mesh.Priority;

    /// <summary>
    /// An edge node whose HashValue is -1 counts as absent.
    /// </summary>
    public IFeatureSource GetItem(int triangleIndex) =>
        this.Edges[triangleIndex].Node.HashValue == -1 ?
            null :
            this.Edges[triangleIndex].Node;

    /// <summary>
    /// Only the hash is based on Id; Equals is not overridden, so equality stays reference-based.
    /// </summary>
    public override int GetHashCode() => this.Id;

    public override string ToString() =>
        $"Triangle({this.Id})";
}
