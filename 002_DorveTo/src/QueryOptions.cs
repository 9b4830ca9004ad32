/// <summary>
/// Options of a query.
/// </summary>
internal sealed class QueryOptions
{
    /// <summary>
    /// All fields are readonly and set once by the constructor, so an instance never changes after
    /// creation.
    /// </summary>
    private readonly PointStatus owner;
    private readonly VersionTriple key;
    private readonly Vector32? origin;
    private readonly Vector33? scale;
    private readonly ElevationResult? converter;
    private readonly BlobContentBase? filter;
    private readonly int? limit;

    /// <summary>
    /// Only key and owner are required; the other options default to null, which the getters pass
    /// through unchanged.
    /// </summary>
    public QueryOptions(VersionTriple key, PointStatus owner, Vector32? origin = null, Vector33? scale = null, ElevationResult? converter = null, BlobContentBase? filter = null, int? limit = null)
    {
        this.key = key;
        this.owner = owner;
        this.origin = origin;
        this.scale = scale;
        this.converter = converter;
        this.filter = filter;
        this.limit = limit;
    }

    public PointStatus GetOwner() => owner;

    public VersionTriple Key => key;

    public Vector32? GetOrigin() => origin;

    public Vector33? GetScale() => scale;

    public ElevationResult? GetConverter() => converter;

    public BlobContentBase? GetFilter() => filter;

    /// <summary>
    /// Limit stays null when omitted, and no default count is substituted here.
    /// </summary>
    public int? GetLimit() => limit;
}
