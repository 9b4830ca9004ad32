/// <summary>
/// Immutable tile request settings. Only key and layer are always given. Every other member stays
/// null unless set, so callers must check before use.
/// </summary>
internal sealed class TileRequest
{
    private readonly PointStatus _layer;
    private readonly VersionTriple _key;
    private readonly Vector32? _origin;
    private readonly Vector33? _projection;
    private readonly int? _level;
    private readonly Rectangle2 _bounds;
    private readonly double? _minimumHeight;
    private readonly double? _maximumHeight;

    public TileRequest(VersionTriple key,
        PointStatus layer,
        Vector32? origin = default,
        Vector33? projection = default,
        int? level = default,
        Rectangle2 bounds = null,
        double? minimumHeight = default,
        double? maximumHeight = default)
    {
        _key = key;
        _layer = layer;
        _origin = origin;
        _projection = projection;
        _level = level;
        _bounds = bounds;
        _minimumHeight = minimumHeight;
        _maximumHeight = maximumHeight;
    }

    public VersionTriple Key
    {
        get { return _key; }
    }

    public PointStatus Layer()
    {
        return _layer;
    }

    public Vector32? Origin()
    {
        return _origin;
    }

    public Vector33? Projection()
    {
        return _projection;
    }

    public int? Level()
    {
        return _level;
    }

    public Rectangle2 Bounds()
    {
        return _bounds;
    }

    public double? MinimumHeight()
    {
        return _minimumHeight;
    }

    public double? MaximumHeight()
    {
        return _maximumHeight;
    }
}
