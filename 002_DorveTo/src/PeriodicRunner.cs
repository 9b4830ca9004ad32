using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

internal abstract class PeriodicRunner : IProgressReporter, IDisposable
{
    private readonly IDisposable _statusSubscription;
    private readonly IObserver<ObserverState> _observer;
    private readonly IDisposable _timerSubscription;
    private readonly CancellationToken _cancellationToken;
    private CancellationTokenSource _cancellationSource = new CancellationTokenSource();

    public PeriodicRunner(IStatusMonitor statusMonitor, IObserver<ObserverState> observer, double intervalSeconds)
    {
        _observer = observer;
        _cancellationToken = _cancellationSource.Token;
        _observer?.OnNext(ObserverState.Start);
        _statusSubscription = statusMonitor != null ? statusMonitor.Start() : null;
        bool tickFired = false;
        // Observable.Interval runs on Scheduler.Default, so this flag is set from a pool thread
        // while callers read and clear it on their own threads.
        _timerSubscription = Observable.Interval(TimeSpan.FromSeconds(intervalSeconds), Scheduler.Default)
            .Subscribe(tick => tickFired = true);
        // Start and message reports pass through at most once per interval, and none before the
        // first tick. Step and notify reports always pass through.
        OnStartAsync = progress =>
        {
            if (tickFired)
            {
                tickFired = false;
                return OnTickAsync(progress, string.Empty);
            }
            return Task.CompletedTask;
        };
        OnStepAsync = progress => OnTickAsync(progress, string.Empty);
        OnMessageAsync = (progress, message) =>
        {
            if (tickFired)
            {
                tickFired = false;
                return OnTickAsync(progress, message);
            }
            return Task.CompletedTask;
        };
        OnNotifyAsync = (progress, message) => OnTickAsync(progress, message);
    }

    public Func<double, Task> OnStartAsync { get; }

    public Func<double, Task> OnStepAsync { get; }

    public Func<double, string, Task> OnMessageAsync { get; }

    public Func<double, string, Task> OnNotifyAsync { get; }

    Func<double, Task> IProgressReporter.OnStartAsync() => OnStartAsync;

    Func<double, Task> IProgressReporter.OnStepAsync() => OnStepAsync;

    Func<double, string, Task> IProgressReporter.OnMessageAsync() => OnMessageAsync;

    Func<double, string, Task> IProgressReporter.OnNotifyAsync() => OnNotifyAsync;

    public CancellationToken GetCancellationToken()
    {
        return _cancellationToken;
    }

    protected abstract Task OnTickAsync(double progress, string message);

    /// <summary>
    /// The timer is stopped first so that no tick lands after disposal. The status subscription may
    /// be null when no monitor was given.
    /// </summary>
    public virtual void Dispose()
    {
        _timerSubscription.Dispose();
        _statusSubscription?.Dispose();
        _observer?.OnNext(ObserverState.End);
    }
}
