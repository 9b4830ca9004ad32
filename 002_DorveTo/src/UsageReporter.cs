// Stand-in for the licence session reporter (the notifier that is handed the signed-in user and
// token and that closing runs through the task runner). The licence server it talks to is not part
// of this build and is never reached: every report is refused, so no session is opened, nothing
// changes and no error comes from a server. Closing has no open session to end, so it goes on as
// the condition (none given means none to wait on) allows.
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class UsageReporter : IObservableNotifier
{
    public IObservable<ObservableBoolean> ObserveChanges()
    {
        return Observable.Never<ObservableBoolean>();
    }

    public IObservable<ObservableBoolean> ObserveErrors()
    {
        return Observable.Never<ObservableBoolean>();
    }

    public Task Notify(HeldValue value, string message, bool force)
    {
        return Task.CompletedTask;
    }

    public Task<bool> RunWhen(Func<bool> condition)
    {
        return Task.FromResult(condition == null || condition());
    }
}
