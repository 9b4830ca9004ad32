/*
 * Pairs a color item with the group that owns it, reading color and visibility from the wrapped
 * item on every access, while IsEnabled always answers false.
 */
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class ItemWrapper : IVisibleColorItem, IFlagProvider2
{
    private readonly IColorItem item;
    private readonly ItemGroup owner;

    public ItemWrapper(IColorItem item, ItemGroup owner)
    {
        this.item = item;
        this.owner = owner;
    }

    public IColorItem GetItem()
    {
        return this.item;
    }

    public ItemGroup GetOwner()
    {
        return this.owner;
    }

    public Color Color
    {
        get { return GetItem().Color; }
    }

    public bool IsVisible
    {
        get { return GetItem().IsVisible; }
    }

    public bool IsEnabled()
    {
        return false;
    }
}
