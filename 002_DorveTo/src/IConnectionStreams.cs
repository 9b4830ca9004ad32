/*
 * Two boolean observable streams, named for readiness changes and connection changes.
 */
using System;

internal interface IConnectionStreams
{
    IObservable<bool> ReadyChanges();
    IObservable<bool> ConnectedChanges();
}
