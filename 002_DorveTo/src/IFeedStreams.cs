/*
 * Streams ItemChange notifications and boolean readiness changes as observables.
 */
using System;

internal interface IFeedStreams
{
    IObservable<ItemChange> ItemChanges();
    IObservable<bool> IsReadyChanges();
}
