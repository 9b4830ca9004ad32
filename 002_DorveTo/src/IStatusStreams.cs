/*
 * Boolean observable streams for enabled and busy states.
 */
using System;

internal interface IStatusStreams
{
    IObservable<bool> IsEnabledChanges();
    IObservable<bool> IsBusyChanges();
}
