/*
 * Single observable stream of bool values named as state changes.
 */
using System;

internal interface IStatusStream
{
    IObservable<bool> StateChanges();
}
