/*
 * Holds a pair of points, a visibility flag and a fixed color, and announces changes through an
 * observable that emits true. Update always signals, SetVisible signals only when the flag
 * actually changes, and the constructor sets the initial state without signalling.
 */
using System;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class FomArgs : Dimension
{
    private readonly IObservable<bool> changes;
    /// <summary>
    /// Exposed to callers only as IObservable, so outside code can subscribe but cannot push values
    /// through Changes.
    /// </summary>
    private readonly Subject<bool> changeSubject = new Subject<bool>();
    private Point22 primary;
    private Point22 secondary;
    private bool isVisible;

    private readonly Color markColor;

    public FomArgs(Point22 primary, Point22 secondary, bool isVisible, Color markColor)
    {
        SetPrimary(primary);
        SetSecondary(secondary);
        IsVisible = isVisible;
        this.markColor = markColor;
        this.changes = changeSubject;
    }

    public IObservable<bool> Changes()
    {
        return changes;
    }

    public Point22 GetPrimary()
    {
        return primary;
    }

    private void SetPrimary(Point22 primary)
    {
        this.primary = primary;
    }

    public Point22 GetSecondary()
    {
        return secondary;
    }

    private void SetSecondary(Point22 secondary)
    {
        this.secondary = secondary;
    }

    public bool IsVisible
    {
        get { return isVisible; }
        private set { isVisible = value; }
    }

    public Color Color
    {
        get { return markColor; }
    }

    public void Update(Point22 primary, Point22 secondary)
    {
        SetPrimary(primary);
        SetSecondary(secondary);
        // A signal is sent even when the new points equal the old ones.
        changeSubject.OnNext(true);
    }

    public void SetVisible(bool isVisible)
    {
        if (IsVisible != isVisible)
        {
            IsVisible = isVisible;
            changeSubject.OnNext(true);
        }
    }
}
