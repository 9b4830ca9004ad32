/*
 * Publishes status changes as an observable stream of CutFillLegend values.
 */
using System;

internal interface IStatusNotifier
{
	IObservable<CutFillLegend> StatusChanges();
}
