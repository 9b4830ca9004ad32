/*
 * Holds a drawable item's point list, color, size, scale flag and visibility, enabled, selected
 * and highlighted flags, and announces edits through four observable streams. The public Change
 * methods (plus UpdateItems) are the only mutators after construction: each stores its value and
 * then pushes true on a stream, so a subscriber learns that something changed and reads the
 * current values back through the getters. Item updates and visibility share one stream, and
 * enabled and selected share the flag stream.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

internal sealed class ColorSettingsModel : IRenderable
{
    /// <summary>
    /// The value pushed on these subjects is always true, so it carries no data; it only marks that
    /// a change happened.
    /// </summary>
    private readonly Subject<bool> _subjectVisibility;
    private readonly Subject<bool> _subjectColor;
    private readonly Subject<bool> _subjectSize;
    private readonly Subject<bool> _subjectFlag;

    private readonly IObservable<bool> _changedVisibility;
    private readonly IObservable<bool> _changedColor;
    private readonly IObservable<bool> _changedSize;
    private readonly IObservable<bool> _changedFlag;

    private IReadOnlyList<Point22> _items;

    private DorveTo.Core.Common.Toolkit.Color.Color _color;
    private float _size;
    private bool _isSizeScaled;

    /// <summary>
    /// Readonly, so it keeps the constructor argument even after ChangeSize replaces _size.
    /// </summary>
    private readonly float _initialSize;

    private bool _isVisible;
    private bool _isEnabled;
    private bool _isSelected;
    private bool _isHighlighted;

    public ColorSettingsModel(
            IReadOnlyList<Point22> items,
            bool isVisible,
            DorveTo.Core.Common.Toolkit.Color.Color color,
            float initialSize,
            float size,
            bool isSizeScaled)
    {
        // Subjects only deliver values sent after a subscription, and the constructor itself sends
        // none, so a subscriber sees only later changes.
        _subjectVisibility = new Subject<bool>();
        _subjectColor = new Subject<bool>();
        _subjectSize = new Subject<bool>();
        _subjectFlag = new Subject<bool>();

        SetItems(items);
        Color = color;
        SetSize(size);
        SetSizeScaled(isSizeScaled);
        _initialSize = initialSize;
        IsVisible = isVisible;
        SetEnabled(false);
        SetSelected(false);
        SetHighlighted(false);

        // The subjects are exposed only as IObservable, so outside code can subscribe but cannot
        // push values.
        _changedVisibility = _subjectVisibility;
        _changedColor = _subjectColor;
        _changedSize = _subjectSize;
        _changedFlag = _subjectFlag;
    }

    public IObservable<bool> GetVisibilityChanges()
    {
        return _changedVisibility;
    }

    public IObservable<bool> GetColorChanges()
    {
        return _changedColor;
    }

    public IObservable<bool> GetSizeChanges()
    {
        return _changedSize;
    }

    public IObservable<bool> GetFlagChanges()
    {
        return _changedFlag;
    }

    public IReadOnlyList<Point22> GetItems()
    {
        return _items;
    }

    private void SetItems(IReadOnlyList<Point22> items)
    {
        _items = items;
    }

    public DorveTo.Core.Common.Toolkit.Color.Color Color
    {
        get
        {
            return _color;
        }
        private set
        {
            _color = value;
        }
    }

    /// <summary>
    /// Returns the current size that ChangeSize updates, not a coordinate.
    /// </summary>
    public float GetY()
    {
        return _size;
    }

    private void SetSize(float value)
    {
        _size = value;
    }

    public bool IsSizeScaled
    {
        get
        {
            return _isSizeScaled;
        }
    }

    private void SetSizeScaled(bool value)
    {
        _isSizeScaled = value;
    }

    /// <summary>
    /// Returns the size fixed at construction, not a coordinate.
    /// </summary>
    public float GetX()
    {
        return _initialSize;
    }

    public bool IsVisible
    {
        get
        {
            return _isVisible;
        }
        private set
        {
            _isVisible = value;
        }
    }

    public bool GetEnabled()
    {
        return _isEnabled;
    }

    private void SetEnabled(bool value)
    {
        _isEnabled = value;
    }

    public bool GetSelected()
    {
        return _isSelected;
    }

    bool IRenderable.IsSelected() => GetSelected();

    private void SetSelected(bool value)
    {
        _isSelected = value;
    }

    public bool GetHighlighted()
    {
        return _isHighlighted;
    }

    private void SetHighlighted(bool value)
    {
        _isHighlighted = value;
    }

    ReadOnlyFrameList IRenderable.GetBounds()
    {
        // Each item is converted to a double-precision point in list order before the path is
        // built; an empty item list gives an empty point list.
        IList<Point2D> points = new List<Point2D>(GetItems().Count);
        for (int index = 0; index < GetItems().Count; index++)
        {
            points.Add(VectorExtensions.ToDoublePoint2D(GetItems()[index]));
        }
        return GeometryExtensions4.MakeValidPath(points);
    }

    public void UpdateItems(IReadOnlyList<Point22> items)
    {
        SetItems(items);
        // A new item list is announced on the visibility stream, so visibility subscribers also
        // need to handle geometry updates.
        _subjectVisibility.OnNext(true);
    }

    public IReadOnlyList<Point22> GetCurrentItems()
    {
        return GetItems();
    }

    public void ChangeColor(DorveTo.Core.Common.Toolkit.Color.Color color)
    {
        Color = color;
        _subjectColor.OnNext(true);
    }

    /// <summary>
    /// Size and scale flag are set together, so one notification covers both.
    /// </summary>
    public void ChangeSize(float size, bool isSizeScaled)
    {
        SetSize(size);
        SetSizeScaled(isSizeScaled);
        _subjectSize.OnNext(true);
    }

    public void ChangeVisibility(bool isVisible)
    {
        IsVisible = isVisible;
        _subjectVisibility.OnNext(true);
    }

    /// <summary>
    /// Enabled and selected changes both fire the flag stream, so a subscriber cannot tell from the
    /// event which flag moved.
    /// </summary>
    public void ChangeEnabled(bool isEnabled)
    {
        SetEnabled(isEnabled);
        _subjectFlag.OnNext(true);
    }

    public void ChangeSelected(bool isSelected)
    {
        SetSelected(isSelected);
        _subjectFlag.OnNext(true);
    }
}
