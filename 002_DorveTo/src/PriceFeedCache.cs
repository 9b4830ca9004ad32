/*
 * Collects pressure levels for bound buttons and hands them to the delegate, both once a second
 * from a timer on the default scheduler and right after ScrollToAsync. Each button becomes an
 * index through _bindingMap, and every state map is keyed by that index and guarded by
 * _lockObject. A publish snapshots a level and a hold-time string per bound index and clears
 * pending levels. The delegate's boolean answer is stored in _locked; once it is true, publishing
 * stops and RecordPressure throws after recording. Disposal stops the timer, sets every index to
 * 1.0, attempts a final publish and resets the delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;

internal sealed class PriceFeedCache : IAnimationPlayer, IDisposable
{
    readonly IEntryStore2 _delegate;

    readonly Dictionary<DescriptionHolder, int> _bindingMap;

    /// <summary>
    /// Entries are only added, so hold time runs from the first recording ever seen for an index.
    /// </summary>
    readonly Dictionary<int, DateTime> _buttonDownTimestampMap = new Dictionary<int, DateTime>();

    /// <summary>
    /// Records the time the index first reached 1.0 or more; this ends its hold time.
    /// </summary>
    readonly Dictionary<int, DateTime> _buttonMaxTimestampMap = new Dictionary<int, DateTime>();

    /// <summary>
    /// Holds the levels recorded since the last publish. Each publish clears it, so an index with
    /// no new value is sent with a null level.
    /// </summary>
    readonly Dictionary<int, double> _buttonPressureMap = new Dictionary<int, double>();

    readonly object _lockObject = new object();

    readonly IDisposable _uiLaunchHandle;

    readonly IDisposable _timerHandle;

    bool _disposed;

    bool _locked;

    public PriceFeedCache(IStatusMonitor countingLockFactory, IEntryStore2 @delegate, Dictionary<DescriptionHolder, int> bindingMap)
    {
        _delegate = @delegate;

        IObservable<long> intervalObservable = Observable.Interval(TimeSpan.FromSeconds(1), Scheduler.Default);
        _timerHandle = intervalObservable.Subscribe(OnTimerTick);

        _bindingMap = bindingMap;
        _uiLaunchHandle = countingLockFactory.Start();
    }

    void IDisposable.Dispose()
    {
        // The flag is set only after every step below has run.
        if (_disposed) return;

        _timerHandle.Dispose();

        lock (_lockObject)
        {
            _buttonPressureMap.Clear();

            foreach (int initIdx in _bindingMap.Values)
            {
                _buttonPressureMap.Add(initIdx, 1.0);
            }

            PublishAsync();
        }

        _delegate.ResetAsync();

        _uiLaunchHandle.Dispose();
        _disposed = true;
    }

    Task IAnimationPlayer.AnimateToAsync(DescriptionHolder button, double newPressure)
    {
        RecordPressure(button, newPressure);
        return Task.CompletedTask;
    }

    async Task IAnimationPlayer.ScrollToAsync(DescriptionHolder button, double newPressure)
    {
        RecordPressure(button, newPressure);
        await PublishAsync();
    }

    void RecordPressure(DescriptionHolder button, double newPressure)
    {
        lock (_lockObject)
        {
            // A button absent from _bindingMap makes the indexer throw KeyNotFoundException.
            int buttonIndex = _bindingMap[button];

            if (!_buttonDownTimestampMap.ContainsKey(buttonIndex))
            {
                _buttonDownTimestampMap.Add(buttonIndex, DateTime.Now);
            }

            if (newPressure >= 1.0 && !_buttonMaxTimestampMap.ContainsKey(buttonIndex))
            {
                _buttonMaxTimestampMap.Add(buttonIndex, DateTime.Now);
            }

            if (_buttonPressureMap.ContainsKey(buttonIndex))
            {
                _buttonPressureMap[buttonIndex] = newPressure;
            }
            else
            {
                _buttonPressureMap.Add(buttonIndex, newPressure);
            }

            // The level is stored before this check, so the caller sees the exception even though
            // the value is kept.
            if (_locked)
            {
                throw new OperationCanceledException();
            }
        }
    }

    string FormatHoldTime(int buttonIndex)
    {
        lock (_lockObject)
        {
            if (_buttonDownTimestampMap.TryGetValue(buttonIndex, out DateTime beginTimestamp))
            {
                if (!_buttonMaxTimestampMap.TryGetValue(buttonIndex, out DateTime endTimestamp))
                {
                    endTimestamp = DateTime.Now;
                }

                TimeSpan delta = endTimestamp - beginTimestamp;
                // The format depends on whether the span reaches a whole day. For example, down at
                // t and full at t+3s gives Days 0, so the second format is used.
                string format = delta.Days > 0 ? StringResolver.ResolveString(-1973055601) : StringResolver.ResolveString(-1973055504);
                string deltaString = delta.ToString(format);

                return StringResolver.ResolveString(-1973055578) + deltaString + StringResolver.ResolveString(-1973322067);
            }

            return string.Empty;
        }
    }

    async Task PublishAsync()
    {
        if (!_locked)
        {
            Dictionary<int, Tuple<double?, string>> messagesMap;

            lock (_lockObject)
            {
                // One entry per bound index, so two buttons sharing an index make ToDictionary
                // throw ArgumentException. FormatHoldTime takes the same lock again, which Monitor
                // allows on the owning thread.
                messagesMap = _bindingMap.Values.ToDictionary(x => x, stateIndex =>
                {
                    double? stateLevel = null;

                    if (_buttonPressureMap.TryGetValue(stateIndex, out double tempLvl))
                    {
                        stateLevel = tempLvl;
                    }

                    return new Tuple<double?, string>(stateLevel, FormatHoldTime(stateIndex));
                });

                _buttonPressureMap.Clear();
            }

            if (messagesMap.Any())
            {
                // The delegate is awaited outside the lock, and its answer becomes _locked.
                _locked = await _delegate.CheckValueAsync(messagesMap);
            }
        }
    }

    /// <summary>
    /// async void: an exception thrown by the delegate here is caught, so it does not end the process.
    /// </summary>
    async void OnTimerTick(long _)
    {
        try
        {
            await PublishAsync();
        }
        catch (Exception)
        {
            // A failed tick is dropped; the next tick publishes again.
        }
    }
}
