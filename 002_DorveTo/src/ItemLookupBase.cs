using System.Collections.Generic;

/// <summary>
/// Base of the display drivers: the screens found (itemList, in index order) and the primary one
/// (currentItem). A driver fills both and switches and restores display modes.
/// </summary>
internal abstract class ItemLookupBase : ICoordinateConverter
{
    protected readonly List<ScreenCell> itemList = new List<ScreenCell>();
    protected ScreenCell currentItem;

    public abstract bool MatchItem(ScreenCell cell, Viewport viewport);

    public abstract bool IsValid(ScreenCell cell);

    /// <summary>
    /// Index -1 is the primary screen; an index with no screen gives null.
    /// </summary>
    public virtual ScreenCell GetItemAt(ItemIndex index)
    {
        int position = (int)index;
        if (position == -1)
        {
            return currentItem;
        }
        if (position >= 0 && position < itemList.Count)
        {
            return itemList[position];
        }
        return null;
    }
}
