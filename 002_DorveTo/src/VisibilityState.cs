using System;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// Holds the display state of one drawn item; every Change method pushes true to the change stream,
/// even when the new value equals the old one.
/// </summary>
internal sealed class VisibilityState : IVisibleObject
{
    private readonly IObservable<bool> _changes;

    private Point22 _anchor;

    private float _width;

    private Color _color;

    private float _opacity;

    private byte _layer;

    private bool _isVisible;

    private bool _isLocked;

    private bool _isHighlighted;

    private readonly Subject<bool> _stateUpdated = new Subject<bool>();

    public VisibilityState(
        Point22 anchor,
        float width,
        Color color,
        float opacity,
        byte layer,
        bool visible
    )
    {
        // The constructor uses the private setters, so building the object raises no change
        // notification.
        SetAnchor(anchor);
        SetWidth(width);
        SetColor(color);
        SetOpacity(opacity);
        SetLayer(layer);
        IsVisible = visible;
        // The stream is exposed only as IObservable, so callers can subscribe but cannot push
        // updates themselves.
        _changes = _stateUpdated;
    }

    public IObservable<bool> GetChanges()
    {
        return _changes;
    }

    public Point22 GetAnchor()
    {
        return _anchor;
    }

    private void SetAnchor(Point22 anchor)
    {
        _anchor = anchor;
    }

    public float GetWidth()
    {
        return _width;
    }

    private void SetWidth(float width)
    {
        _width = width;
    }

    public Color GetColor()
    {
        return _color;
    }

    private void SetColor(Color color)
    {
        _color = color;
    }

    public float GetOpacity()
    {
        return _opacity;
    }

    private void SetOpacity(float opacity)
    {
        _opacity = opacity;
    }

    public byte GetLayer()
    {
        return _layer;
    }

    private void SetLayer(byte layer)
    {
        _layer = layer;
    }

    public bool IsVisible
    {
        get => _isVisible;
        private set => _isVisible = value;
    }

    public bool GetIsLocked()
    {
        return _isLocked;
    }

    private void SetIsLocked(bool isLocked)
    {
        _isLocked = isLocked;
    }

    public bool GetIsHighlighted()
    {
        return _isHighlighted;
    }

    private void SetIsHighlighted(bool isHighlighted)
    {
        _isHighlighted = isHighlighted;
    }

    /// <inheritdoc/>
    Point2D IVisibleObject.GetPosition()
    {
        return VectorExtensions.ToDoublePoint2D(GetAnchor());
    }

    /// <summary>
    /// Visibility, anchor, colour, layer, opacity, lock and highlight each notify; width has no
    /// Change method and stays fixed after construction.
    /// </summary>
    public void ChangeVisible(bool visible)
    {
        IsVisible = visible;
        _stateUpdated.OnNext(true);
    }

    public void ChangeAnchor(Point22 anchor)
    {
        SetAnchor(anchor);
        _stateUpdated.OnNext(true);
    }

    public void ChangeColor(Color color)
    {
        SetColor(color);
        _stateUpdated.OnNext(true);
    }

    public void ChangeLayer(byte layer)
    {
        SetLayer(layer);
        _stateUpdated.OnNext(true);
    }

    public void ChangeOpacity(float opacity)
    {
        SetOpacity(opacity);
        _stateUpdated.OnNext(true);
    }

    public void ChangeIsLocked(bool isLocked)
    {
        SetIsLocked(isLocked);
        _stateUpdated.OnNext(true);
    }

    public void ChangeIsHighlighted(bool isHighlighted)
    {
        SetIsHighlighted(isHighlighted);
        _stateUpdated.OnNext(true);
    }
}
