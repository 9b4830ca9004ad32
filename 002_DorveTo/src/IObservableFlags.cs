/*
 * Contract that exposes enabled, visible and busy states as boolean observables.
 */
using System;

internal interface IObservableFlags
{
    IObservable<bool> ObserveEnabled();
    IObservable<bool> ObserveVisible();
    IObservable<bool> ObserveBusy();
}
