/*
 * Busy gate that offers both a snapshot through IsBusy and an observable stream of busy values.
 */
using System;

interface IExecutionGate
{
    IObservable<bool> ObserveIsBusy();

    bool IsBusy();
}
