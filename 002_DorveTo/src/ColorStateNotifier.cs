/*
 * Keeps three geometry arrays together with color, visibility and highlight state, and reports
 * state changes through a single subject. The constructor stores the arrays as passed and sets the
 * initial color and visibility through private setters, which raise no notification. Each public
 * setter stores its value and then emits ObservableBoolean.Default, even when the value is
 * unchanged. Subscribers therefore learn only that something changed and must re-read the
 * properties.
 */
using System;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Observable;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// A colored item that reports changes to its color, visibility and highlighting.
/// </summary>
internal sealed class ColorStateNotifier : IColoredItem
{
    private readonly IObservable<ObservableBoolean> changes;
    private readonly Vector34[] primary;
    private readonly Vector34[] secondary;
    private readonly uint[] indices;
    private Color color;
    private bool isVisible;
    private bool isHighlighted;
    private readonly Subject<ObservableBoolean> changed = new Subject<ObservableBoolean>();

    public ColorStateNotifier(Vector34[] primary, Vector34[] secondary, uint[] indices, Color color, bool isVisible)
    {
        this.primary = primary;
        this.secondary = secondary;
        this.indices = indices;
        Color = color;
        IsVisible = isVisible;
        // Exposed only as IObservable, so consumers subscribe to the subject without a typed
        // handle for pushing values.
        changes = changed;
    }

    /// <summary>
    /// Gets the notifications that are raised whenever the item changes.
    /// </summary>
    public IObservable<ObservableBoolean> GetChanges() => changes;

    /// <summary>
    /// Returns the stored array itself, so edits made through it raise no notification.
    /// </summary>
    public Vector34[] GetPrimary() => primary;

    public Vector34[] GetSecondary() => secondary;

    public uint[] GetIndices() => indices;

    public Color Color
    {
        get => color;
        private set => color = value;
    }

    public bool IsVisible
    {
        get => isVisible;
        private set => isVisible = value;
    }

    public bool IsHighlighted() => isHighlighted;

    private void SetHighlighted(bool value)
    {
        isHighlighted = value;
    }

    public void SetColor(Color value)
    {
        Color = value;
        changed.OnNext(ObservableBoolean.Default);
    }

    public void SetVisible(bool value)
    {
        IsVisible = value;
        changed.OnNext(ObservableBoolean.Default);
    }

    public void MarkDirty(bool value)
    {
        SetHighlighted(value);
        changed.OnNext(ObservableBoolean.Default);
    }
}
