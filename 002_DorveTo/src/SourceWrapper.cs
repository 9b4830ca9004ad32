/// <summary>
/// Wraps a source item with a cached flag fixed at construction and a target geometry that can be
/// replaced later.
/// </summary>
internal sealed class SourceWrapper : IPlottedItem, IFlagProvider2
{
    private readonly IVisibleItem3 _source;

    private readonly bool _isCached;

    private Vector32 _target;

    public SourceWrapper(IVisibleItem3 source, bool isCached, Vector32 target)
    {
        _source = source;
        _isCached = isCached;
        SetTarget(target);
    }

    public IVisibleItem3 GetSource()
    {
        return _source;
    }

    public bool GetIsCached()
    {
        return _isCached;
    }

    /// <summary>
    /// Enabled state is read from the source on each call and is not stored.
    /// </summary>
    public bool IsEnabled()
    {
        return GetSource().Contains();
    }

    public Vector32 GetGeometry()
    {
        return _target;
    }

    public void SetTarget(Vector32 target)
    {
        _target = target;
    }
}
