using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Reports true while at least one subscription handed out by Subscribe is still undisposed.
/// </summary>
internal sealed class SubscriptionTracker : IStatusMonitor
{
    private readonly IObservable<bool> _topIsXAxis;
    private readonly ISubject<bool> _topIsXAxisSubject = new BehaviorSubject<bool>(false);
    private readonly ISet<Subscription> _disposables = new HashSet<Subscription>();
    private readonly object _disposableLock = new object();
    
    public SubscriptionTracker()
    {
        // Starts at false and repeats no value, so observers see only changes between active and
        // idle.
        _topIsXAxis = _topIsXAxisSubject.DistinctUntilChanged();
    }

    IObservable<bool> IStatusMonitor.ObserveStatus()
    {
        return WhileSubscribed();
    }

    bool IStatusMonitor.Validate()
    {
        // Reads the set without taking the lock.
        return _disposables.Any();
    }

    private IObservable<bool> WhileSubscribed()
    {
        return _topIsXAxis;
    }

    IDisposable IStatusMonitor.Start()
    {
        var disposable = new Subscription(this);
        lock (_disposableLock)
        {
            _disposables.Add(disposable);
            // Publishing inside the lock keeps the order of true and false in step with the set's
            // contents.
            _topIsXAxisSubject.OnNext(true);
        }

        return disposable;
    }

    private void Unsubscribe(Subscription disposable)
    {
        lock (_disposableLock)
        {
            _disposables.Remove(disposable);
            // False is published only when the last subscription goes; disposing one twice changes
            // nothing.
            if (!_disposables.Any())
                _topIsXAxisSubject.OnNext(false);
        }
    }

    private sealed class Subscription : IDisposable
    {
        private readonly SubscriptionTracker _parent;

        public Subscription(SubscriptionTracker parent)
        {
            _parent = parent;
        }

        public void Dispose()
        {
            _parent.Unsubscribe(this);
        }
    }
}
