/*
 * Exposes two observable streams of ObservableBoolean values, named changed and saved.
 */
using System;
using DorveTo.Core.Common.Toolkit.Observable;

internal interface IBooNotifier
{
    IObservable<ObservableBoolean> ChangedStream();
    IObservable<ObservableBoolean> SavedStream();
}
