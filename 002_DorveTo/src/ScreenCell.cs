/*
 * Models a screen region with a list of candidate Viewport modes and one current primary mode, and
 * tracks which single cell is selected across all instances. Every cell shares static state: a
 * lock object, the selected cell, and a coordinate converter fetched once from ServiceLocator at
 * type initialisation. The converter supplies cells by index and validates mode changes. FindItem
 * narrows the mode list through an ItemMatcher predicate with progressively looser criteria.
 * SetPrimary switches modes and keeps the first replaced mode in pendingViewport so that Reset can
 * restore it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal sealed class ScreenCell
{
    private bool selected;
    private Rectangle bounds;
    private IList<Viewport> itemsView;
    internal object tag;

    private static readonly object syncRoot;
    /// <summary>
    /// The one cell currently marked selected; selecting another cell through SetSelected first
    /// deselects this one.
    /// </summary>
    private static ScreenCell selectedCell;
    private static ICoordinateConverter converter;
    /// <summary>
    /// Mode in effect before the first accepted SetPrimary; it is null while no change is
    /// outstanding.
    /// </summary>
    private Viewport pendingViewport;

    static ScreenCell()
    {
        syncRoot = new object();
        converter = ServiceLocator.GetPrimaryProvider().GetCoordinateConverter();
    }

    private Viewport primary = new Viewport();
    private List<Viewport> items = new List<Viewport>();

    internal ScreenCell()
    {
        // itemsView wraps the live list read-only, so callers see later additions but cannot
        // modify the list through it.
        itemsView = items.AsReadOnly();
    }

    internal ScreenCell(Viewport viewport, bool isSelected, IEnumerable<Viewport> viewports, Rectangle area, object cellTag) : this()
    {
        primary = viewport;
        SetSelected(isSelected);
        items.AddRange(viewports);
        // Rectangle.Empty means no area was supplied, so the bounds fall back to the viewport's
        // own bounds.
        bounds = area == Rectangle.Empty ? viewport.GetBounds() : area;
        tag = cellTag;
    }

    public Rectangle GetBounds()
    {
        return bounds;
    }

    internal void SetBounds(Rectangle value)
    {
        bounds = value;
        // Only the size is copied into primary, not the location, so Width and Height follow the
        // new bounds.
        primary.Height = bounds.Height;
        primary.Width = bounds.Width;
    }

    public int Width
    {
        get
        {
            return primary.Width;
        }
    }

    public int Height
    {
        get
        {
            return primary.Height;
        }
    }

    public int GetDepth()
    {
        return primary.GetScale();
    }

    internal void SetDepth(int value)
    {
        primary.SetScale(value);
    }

    public float GetScale()
    {
        return primary.GetTolerance();
    }

    internal void SetScale(float value)
    {
        primary.SetTolerance(value);
    }

    public bool IsSelected()
    {
        return selected;
    }

    internal void SetSelected(bool value)
    {
        // Deselects the previous holder before taking the lock; the nested call passes false, so
        // it goes no deeper.
        if (value)
        {
            if (selectedCell != null)
            {
                if (selectedCell != this)
                {
                    selectedCell.SetSelected(false);
                }
            }
        }

        object lockObject = syncRoot;
        System.Threading.Monitor.Enter(lockObject);

        try
        {
            selected = value;
            if (value)
            {
                selectedCell = this;
            }
        }
        finally
        {
            System.Threading.Monitor.Exit(lockObject);
        }
    }

    /// <summary>
    /// Tries three looser searches in turn: all four criteria, then without scale, then width and
    /// height only; if none matches, the current primary is returned rather than null. For example,
    /// FindItem(800, 600, 32, 1.5f) with only an 800x600 depth-16 mode listed fails the first two
    /// searches and returns that mode on the third.
    /// </summary>
    public Viewport FindItem(int width, int height, int depth, float scale)
    {
        Viewport match = FindMatch(width, height, depth, scale);
        if (match == null)
        {
            match = FindMatch(width, height, depth, 0f);
        }
        if (match == null)
        {
            match = FindMatch(width, height, 0, 0f);
        }

        if (match == null)
        {
            return primary;
        }

        return match;
    }

    public IList<Viewport> GetItemsView()
    {
        return itemsView;
    }

    internal void SetItemsList(IList<Viewport> value)
    {
        // The cast requires value to be a List<Viewport>; any other IList implementation throws
        // InvalidCastException.
        items = (List<Viewport>)value;
        itemsView = items.AsReadOnly();
    }

    public void SetPrimary(Viewport viewport)
    {
        if (viewport == null)
        {
            Reset();
        }
        if (viewport == primary)
        {
            return;
        }
        // The converter decides whether the viewport suits this cell; if it does not,
        // ItemException is thrown and primary is left unchanged.
        if (converter.MatchItem(this, viewport))
        {
            // Only the first accepted change records the old primary, so after several changes
            // Reset returns to the mode in use before all of them.
            if (GetPendingCell() == null)
            {
                SetPendingCell(primary);
            }
            primary = viewport;
            return;
        }

        throw new ItemException(string.Format(StringResolver.ResolveString(-1973201552), this, viewport));
    }

    public void SetPrimary(int width, int height, int depth, float scale)
    {
        SetPrimary(FindItem(width, height, depth, scale));
    }

    /// <summary>
    /// Does nothing when no change is pending; otherwise it restores the saved mode only if the
    /// converter reports this cell valid, and throws ItemException if not.
    /// </summary>
    public void Reset()
    {
        if (GetPendingCell() != null)
        {
            if (converter.IsValid(this))
            {
                primary = GetPendingCell();
                SetPendingCell(null);
                return;
            }

            throw new ItemException(string.Format(StringResolver.ResolveString(-1973201622), this));
        }
    }

    public static ScreenCell GetDefault()
    {
        // The converter is asked for index -1 to obtain the default cell.
        return converter.GetItemAt((ItemIndex)(-1));
    }

    public static ScreenCell GetById(ItemIndex index)
    {
        return converter.GetItemAt(index);
    }

    internal Viewport GetPendingCell()
    {
        return pendingViewport;
    }

    internal void SetPendingCell(Viewport viewport)
    {
        pendingViewport = viewport;
    }

    internal static ScreenCell FindAt(int x, int y)
    {
        // Checks indices 0 through 4 in order and returns the first cell whose bounds contain the
        // point, skipping indices for which the converter returns null.
        for (ItemIndex index = 0; (int)index < 5; index = index + 1)
        {
            ScreenCell cell = GetById(index);
            if (cell != null)
            {
                if (cell.GetBounds().Contains(x, y))
                {
                    return cell;
                }
            }
        }
        return null;
    }

    private Viewport FindMatch(int width, int height, int depth, float scale)
    {
        ItemMatcher matcher = new ItemMatcher();
        matcher.width = width;
        matcher.height = height;
        matcher.depth = depth;
        matcher.scale = scale;
        return items.Find(new Predicate<Viewport>(matcher.Matches));
    }

    public override string ToString()
    {
        string format = StringResolver.ResolveString(-1973201190);
        string state;
        if (IsSelected())
        {
            state = StringResolver.ResolveString(-1973201257);
        }
        else
        {
            state = StringResolver.ResolveString(-1973201273);
        }
        Rectangle area = GetBounds();
        return string.Format(format, state, area.ToString(), items.Count);
    }

    private sealed class ItemMatcher
    {
        public int width;
        public int height;
        public int depth;
        public float scale;

        internal bool Matches(Viewport viewport)
        {
            // && binds tighter than ||, so each criterion passes when it is zero, which acts as a
            // wildcard, or when it is positive and equal; a negative value never matches.
            if (width > 0 && width == viewport.Width || width == 0)
            {
                if (height > 0 && height == viewport.Height || height == 0)
                {
                    if (depth > 0 && depth == viewport.GetScale() || depth == 0)
                    {
                        // Scale is compared with the viewport's tolerance using a strict distance
                        // under 1; for example, 1.5 matches 2.4 but not 2.5.
                        return scale > 0f && Math.Abs(scale - viewport.GetTolerance()) < 1d || scale == 0f;
                    }
                }
            }
            return false;
        }
    }
}
