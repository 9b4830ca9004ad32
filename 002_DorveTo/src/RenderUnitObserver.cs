using System;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// The run of the open project, as ProjectService drives it: Initialize after a project has
/// loaded (the project goes live), Start before it closes (the project stops, and what was kept
/// for it is reset), Stop after a clean load or a save (its changes are reset).
/// ApplicationModeManager reads the first two streams, the profile overlay and the activity state
/// the third, the activity state the fourth.
/// </summary>
internal sealed class RenderUnitObserver : IUnitObservables, IRenderLifecycle
{
    private readonly Subject<ObservableBoolean> live = new Subject<ObservableBoolean>();

    private readonly Subject<ObservableBoolean> stopped = new Subject<ObservableBoolean>();

    private readonly Subject<ObservableBoolean> closed = new Subject<ObservableBoolean>();

    private readonly Subject<ObservableBoolean> saved = new Subject<ObservableBoolean>();

    IObservable<ObservableBoolean> IUnitObservables.FirstUnitStream() => live;

    IObservable<ObservableBoolean> IUnitObservables.SecondUnitStream() => stopped;

    IObservable<ObservableBoolean> IUnitObservables.ThirdUnitStream() => closed;

    IObservable<ObservableBoolean> IUnitObservables.FourthUnitStream() => saved;

    void IRenderLifecycle.Initialize() => live.OnNext(ObservableBoolean.Default);

    void IRenderLifecycle.Start()
    {
        stopped.OnNext(ObservableBoolean.Default);
        closed.OnNext(ObservableBoolean.Default);
    }

    void IRenderLifecycle.Stop() => saved.OnNext(ObservableBoolean.Default);
}
