/*
 * Publishes change and error streams of ObservableBoolean values. It also sends a notification for
 * a HeldValue with a message and a force flag, and runs a bool condition asynchronously, returning
 * a bool.
 */
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Observable;

internal interface IObservableNotifier
{
    IObservable<ObservableBoolean> ObserveChanges();
    IObservable<ObservableBoolean> ObserveErrors();
    Task Notify(HeldValue value, string message, bool force);
    Task<bool> RunWhen(Func<bool> condition);
}
