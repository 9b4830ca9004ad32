/*
 * Exposes errors as an observable stream of Exception values for subscribers.
 */
using System;

internal interface IErrorSource
{
    IObservable<Exception> ObserveErrors();
}
