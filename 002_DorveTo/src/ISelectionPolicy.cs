/*
 * Two boolean observable streams, one for selecting within and one for selection being allowed.
 */
using System;

internal interface ISelectionPolicy
{
    IObservable<bool> AllowsSelectWithin { get; }

    IObservable<bool> CanSelectChanges();
}
