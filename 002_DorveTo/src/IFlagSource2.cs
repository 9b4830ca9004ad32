/*
 * Publishes readiness as an observable stream of boolean values.
 */
using System;

internal interface IFlagSource2
{
	IObservable<bool> IsReadyChanges();
}
