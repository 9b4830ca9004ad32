/// <summary>
/// Wraps a circle drawn on the map (the scene's marker shape) as a map handle, so that it can be
/// taken off the map again through its inner shape.
/// </summary>
internal sealed class ScopeProvider : CircleShape
{
    private readonly IMarkerShape inner;

    public ScopeProvider(IMarkerShape inner)
    {
        this.inner = inner;
    }

    public IMarkerShape GetInner()
    {
        return inner;
    }

    /// <summary>
    /// Always false, as for the other drawn wrappers (ItemWrapper, AreaDrawable).
    /// </summary>
    public bool IsEnabled()
    {
        return false;
    }
}
