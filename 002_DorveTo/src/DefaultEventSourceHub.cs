using System;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// Tells each reset of the project's model to its subscribers, once per Reset call.
/// </summary>
internal sealed class DefaultEventSourceHub : EventSourceHub
{
    private readonly Subject<ObservableBoolean> _resets = new Subject<ObservableBoolean>();

    IObservable<ObservableBoolean> EventSourceHub.ObserveReset() => _resets;

    IObservable<ObservableBoolean> EventSourceHub.GetStatusChanges() => _resets;

    void EventSourceHub.Reset()
    {
        _resets.OnNext(ObservableBoolean.Default);
    }
}
