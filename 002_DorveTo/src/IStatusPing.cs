/*
 * One observable stream of boolean status changes.
 */
using System;

internal interface IStatusPing
{
    IObservable<bool> StatusChanges();
}
