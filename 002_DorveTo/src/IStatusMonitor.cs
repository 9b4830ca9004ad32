/*
 * Contract for an observable status, a synchronous validation, and a Start call that returns an
 * IDisposable.
 */
using System;

internal interface IStatusMonitor
{
    IObservable<bool> ObserveStatus();
    bool Validate();
    IDisposable Start();
}
