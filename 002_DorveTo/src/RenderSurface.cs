using System;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// Plain stand-in for the viewport's OpenGL render surface (the graphics device this repository
/// lacks): it keeps the window or bitmap it is pointed at and its visible/enabled state, tells when
/// the target changes, and draws nothing. It has no device, so the device's descriptions are empty.
/// </summary>
internal sealed class RenderSurface : IFormSection
{
    private readonly Subject<ObservableBoolean> changes = new Subject<ObservableBoolean>();
    private FrameSource target;
    private bool visible;
    private bool enabled;

    public IObservable<ObservableBoolean> ObserveChanges() => changes;

    public string GetTitle() => string.Empty;

    public string GetCaption() => string.Empty;

    public string GetHelpText() => string.Empty;

    public string GetFooter() => string.Empty;

    public void SetVisible(bool visible) => this.visible = visible;

    public void Reset() => target = null;

    public void ApplySettings(FrameSource source)
    {
        if (ReferenceEquals(target, source))
            return;
        target = source;
        changes.OnNext(ObservableBoolean.Changed);
    }

    public void SetEnabled(bool enabled) => this.enabled = enabled;
}
