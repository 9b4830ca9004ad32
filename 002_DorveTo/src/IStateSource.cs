/*
 * Streams bool state changes as an observable.
 */
using System;

internal interface IStateSource
{
    IObservable<bool> GetStateChanges();
}
