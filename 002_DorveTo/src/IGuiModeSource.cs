/*
 * Reads the current ApplicationGuiMode and streams its changes, alongside two streams of
 * ObservableBoolean values.
 */
using System;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Toolkit.Observable;

internal interface IGuiModeSource
{
    ApplicationGuiMode GetGuiMode();
    IObservable<ApplicationGuiMode> GuiModeChanges();
    IObservable<ObservableBoolean> BooChanges();
    IObservable<ObservableBoolean> BooUpdates();
}
