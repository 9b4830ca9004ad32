using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

internal sealed class ResultStream : IProgressDialogService, IChangeFeed
{
    private readonly IStatusMonitor _monitor;

    private readonly IProgressOperations _operations;

    private readonly ILocalSource _source;

    private readonly ISubject<ObserverState> _states = new Subject<ObserverState>();

    private readonly IConnectableObservable<ObserverState> _changes;

    public ResultStream(IStatusMonitor monitor, IProgressOperations operations, ILocalSource source)
    {
        _monitor = monitor;
        _operations = operations;
        _source = source;
        _changes = _states.Replay(1);
        _changes.Connect();
    }

    /// <summary>
    /// Shared stream of states that replays the latest one to new subscribers
    /// </summary>
    /// <returns>As indicated</returns>
    IObservable<ObserverState> IChangeFeed.ChangesStream()
    {
        // The replay is connected once at construction and shared by every subscriber.
        // The latest state is replayed even if it was pushed before anyone subscribed.
        return _changes;
    }

    async Task<IProgressReporter> IProgressDialogService.LoadAdditionalContent(string fileId, string revisionId)
    {
        // The operation runs to completion before a reporter is created, so the reporter starts at
        // full progress.
        await _operations.RunAsync(fileId, revisionId);

        const double wasSuccessful = 1.0;

        return new ObservableDelay(_monitor, (IAsyncCommands3)_operations, _states, wasSuccessful, fileId);
    }

    async Task<IProgressReporter> IProgressDialogService.UnloadContent()
    {
        // Unloading is run with empty identifiers.
        await _source.RunAsync(string.Empty, string.Empty);

        const double wasSuccessful = 1.0;

        return new ObservableDelay((IAsyncCommands3)_source, wasSuccessful,
            StringResolver.ResolveString(-1973055514));
    }
}
