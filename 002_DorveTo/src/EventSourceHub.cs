using System;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// Tells when the project's model is reset, as when a project closes.
/// </summary>
internal interface EventSourceHub
{
    IObservable<ObservableBoolean> ObserveReset();
    IObservable<ObservableBoolean> GetStatusChanges();
    void Reset();
}
