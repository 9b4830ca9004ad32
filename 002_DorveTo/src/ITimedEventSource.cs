/*
 * Observable streams of ObservableBoolean values for each lifecycle event, named started through
 * failed, plus the last update time and a stream delayed by a TimeSpan.
 */
using System;
using DorveTo.Core.Common.Toolkit.Observable;

internal interface ITimedEventSource
{
    IObservable<ObservableBoolean> StartedStream();
    IObservable<ObservableBoolean> ResumedStream();
    IObservable<ObservableBoolean> PausedStream();
    IObservable<ObservableBoolean> StoppedStream();
    IObservable<ObservableBoolean> CompletedStream();
    IObservable<ObservableBoolean> FailedStream();
    /// <summary>
    /// Nullable, so callers must handle the case of no recorded update time.
    /// </summary>
    DateTime? GetLastUpdated();
    IObservable<ObservableBoolean> DelayedStream(TimeSpan delay);
}
