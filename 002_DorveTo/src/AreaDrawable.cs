using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// Wraps a drawn area (the scene's coloured item) together with the surface it was drawn from.
/// Colour and visibility are read through from the drawn item; an area drawn for a DorveTo object
/// is the highlighted kind, the one that the snapping editor takes in.
/// </summary>
internal sealed class AreaDrawable : ILayerStyle
{
    private readonly bool isDorveToObject;
    private readonly IColoredItem drawable;
    private readonly Surface2 mesh;

    public AreaDrawable(bool isDorveToObject, IColoredItem drawable, Surface2 mesh)
    {
        this.isDorveToObject = isDorveToObject;
        this.drawable = drawable;
        this.mesh = mesh;
    }

    public IColoredItem GetDrawable()
    {
        return drawable;
    }

    public Surface2 GetMesh()
    {
        return mesh;
    }

    public bool IsHighlighted()
    {
        return isDorveToObject;
    }

    public bool IsVisible
    {
        get { return GetDrawable().IsVisible; }
    }

    public Color Color
    {
        get { return GetDrawable().Color; }
    }

    /// <summary>
    /// Always false, as for the other drawn wrappers (ItemWrapper).
    /// </summary>
    public bool IsEnabled()
    {
        return false;
    }
}
