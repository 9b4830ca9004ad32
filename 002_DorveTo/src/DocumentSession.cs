using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

/// <summary>
/// Stand-in for the licence session (ServiceRegistrations maps IDocumentSession, ICurrentValueSource
/// and IExecutionGate to it). The program's own licence client talks to the maker's licence
/// server, which this build does not have; this stand-in reaches no host and always refuses: the
/// session never opens, every attempt reports a licence service that cannot be reached, and no
/// licence edition is ever published. The application mode stays Unlicensed.
/// </summary>
internal sealed class DocumentSession : IDocumentSession, ICurrentValueSource, IExecutionGate
{
    private readonly BehaviorSubject<bool> isOpen = new BehaviorSubject<bool>(false);

    private readonly Subject<ProxySessionState> refusals = new Subject<ProxySessionState>();

    private readonly BehaviorSubject<bool> isBusy = new BehaviorSubject<bool>(false);

    bool IDocumentSession.IsOpen() => isOpen.Value;

    IObservable<bool> IDocumentSession.IsOpenChanges() => isOpen.DistinctUntilChanged();

    IObservable<ProxySessionState> IDocumentSession.ErrorChanges() => refusals;

    void IDocumentSession.Close() => isOpen.OnNext(false);

    void IDocumentSession.Open(string path) => Refuse();

    Task IDocumentSession.OpenAsync()
    {
        isBusy.OnNext(true);
        try
        {
            Refuse();
        }
        finally
        {
            isBusy.OnNext(false);
        }

        return Task.CompletedTask;
    }

    /// <summary>No licence edition is ever granted: the enum's first value, and no change.</summary>
    LogCategory2 ICurrentValueSource.GetCurrent() => default(LogCategory2);

    IObservable<LogCategory2> ICurrentValueSource.CurrentChanges() => Observable.Never<LogCategory2>();

    IObservable<bool> IExecutionGate.ObserveIsBusy() => isBusy.DistinctUntilChanged();

    bool IExecutionGate.IsBusy() => isBusy.Value;

    private void Refuse()
    {
        var state = new ProxySessionState();
        state.SetStatus(SubscriptionTier.ServiceNotAccessible);
        state.SetIsActive(false);
        isOpen.OnNext(false);
        refusals.OnNext(state);
    }
}
