namespace DorveTo.Core.Common.Domain.ViewportMode
{
    /// <summary>
    /// Whether the viewport shows the map from above or the terrain in 3D.
    /// </summary>
    public enum ViewportMode
    {
        Mode2D,
        Mode3D
    }
}
