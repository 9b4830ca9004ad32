/*
 * Contract for a form section: a change observable, text getters, visibility, enabled state, reset
 * and applying settings.
 */
using System;

internal interface IFormSection
{
    IObservable<DorveTo.Core.Common.Toolkit.Observable.ObservableBoolean> ObserveChanges();
    string GetTitle();
    string GetCaption();
    string GetHelpText();
    string GetFooter();
    void SetVisible(bool visible);
    void Reset();
    void ApplySettings(FrameSource source);
    void SetEnabled(bool enabled);
}
