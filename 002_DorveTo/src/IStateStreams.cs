/*
 * Boolean observable streams for loaded, saving, dirty and busy states.
 */
using System;

internal interface IStateStreams
{
    IObservable<bool> IsLoadedChanges();
    IObservable<bool> IsSavingChanges();
    IObservable<bool> IsDirtyChanges();
    IObservable<bool> IsBusyChanges();
}
