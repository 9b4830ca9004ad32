/*
 * Holds the display state of one marker (shape, fill color, scale, opacity, visibility and the
 * selected, highlighted and active flags) and signals every change through a single subject. Each
 * Update method stores its value and then pushes true into changes, which VisibilityChanges
 * exposes. Subscribers therefore hear about any property update, not only visibility, and must
 * read the getters to learn what changed.
 */
using System;
using System.Reactive.Subjects;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed class MarkerViewModel : IVisibleItem3
{
    private readonly IObservable<bool> visibilityChanges;
    private byte opacity;
    private bool isVisible;
    private Vector34 shape;
    private Color fillColor;
    private float scale;
    private bool isSelected;
    private bool isHighlighted;
    private bool isActive;
    /// <summary>
    /// The pushed value carries no data; OnNext runs subscribers synchronously on the thread that
    /// called the Update method, and storing an equal value still notifies.
    /// </summary>
    private readonly Subject<bool> changes = new Subject<bool>();

    public MarkerViewModel(Vector34 shape, Color fillColor, float scale, byte opacity, bool isVisible)
    {
        this.shape = shape;
        this.fillColor = fillColor;
        this.scale = scale;
        this.opacity = opacity;
        // Initial values are stored without notifying, since nothing can have subscribed yet.
        IsVisible = isVisible;
        isSelected = false;
        isHighlighted = false;
        isActive = false;
        visibilityChanges = changes;
    }

    public IObservable<bool> VisibilityChanges()
    {
        return visibilityChanges;
    }

    public byte GetOpacity()
    {
        return opacity;
    }

    public bool IsVisible
    {
        get { return isVisible; }
        private set { isVisible = value; }
    }

    public Vector34 GetShape()
    {
        return shape;
    }

    public Color GetFillColor()
    {
        return fillColor;
    }

    public float GetScale()
    {
        return scale;
    }

    public bool IsSelected()
    {
        return isSelected;
    }

    public bool IsHighlighted()
    {
        return isHighlighted;
    }

    /// <summary>
    /// Reports the active flag set by UpdateIsActive, not a containment test.
    /// </summary>
    public bool Contains()
    {
        return isActive;
    }

    Vector32 IVisibleItem3.GetBounds()
    {
        return VectorExtensions.ToDoubleVector(GetShape());
    }

    public void UpdateVisible(bool visible)
    {
        IsVisible = visible;
        changes.OnNext(true);
    }

    public void UpdateShape(Vector34 value)
    {
        shape = value;
        changes.OnNext(true);
    }

    public void UpdateFillColor(Color value)
    {
        fillColor = value;
        changes.OnNext(true);
    }

    public void UpdateOpacity(byte value)
    {
        opacity = value;
        changes.OnNext(true);
    }

    public void UpdateSize(float value)
    {
        scale = value;
        changes.OnNext(true);
    }

    public void UpdateIsSelected(bool value)
    {
        isSelected = value;
        changes.OnNext(true);
    }

    public void UpdateIsHighlighted(bool value)
    {
        isHighlighted = value;
        changes.OnNext(true);
    }

    public void UpdateIsActive(bool value)
    {
        isActive = value;
        changes.OnNext(true);
    }
}
