using System;
using System.Reactive.Linq;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class StatusMonitor2 : IActivityState
{
    private bool isActive;

    private readonly IObservable<bool> activeChanges;

    public StatusMonitor2(IUnitObservables a, IStateSource b)
    {
        IObservable<ObservableBoolean> unitChanges =
            Observable.Merge(a.ThirdUnitStream(), a.FourthUnitStream());

        // Any value from either unit stream maps to false, and state-source values pass through as
        // they are. DistinctUntilChanged drops consecutive repeats.
        this.activeChanges =
            Observable.DistinctUntilChanged(
                Observable.Merge(unitChanges.Select(_ => false), b.GetStateChanges()));

        // This subscription keeps isActive current; before the first value arrives it reads false.
        this.ObserveChanges().Subscribe(this.OnActiveChanged);
    }

    bool IActivityState.IsActive() =>
        this.isActive;

    IObservable<bool> IActivityState.ObserveActive() =>
        this.ObserveChanges();

    private IObservable<bool> ObserveChanges() =>
        this.activeChanges;

    private void OnActiveChanged(bool value) =>
        this.isActive = value;
}
