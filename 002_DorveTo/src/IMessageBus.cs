/*
 * Exposes two streams of ObservableBoolean, sets an optional active id, and offers string
 * key-value reads and writes.
 */
using System;
using DorveTo.Core.Common.Toolkit.Observable;

internal interface IMessageBus
{
	IObservable<ObservableBoolean> StateChanges();

	IObservable<ObservableBoolean> Updates();

	void SetActiveId(Guid? id);

	bool TryGetValue(string key, out string value);

	void SetValue(string key, string value);
}
