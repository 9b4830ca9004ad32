using System;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// One delayed stream of StatusMonitor: it fires once the camera has stayed idle for its delay, and
/// remembers when it fired so that it fires once per idle period.
/// </summary>
internal sealed class TimedTrigger
{
    private readonly Subject<ObservableBoolean> source;
    private readonly TimeSpan delay;
    private DateTime lastTriggered = DateTime.MinValue;

    public TimedTrigger(Subject<ObservableBoolean> source, TimeSpan delay)
    {
        this.source = source;
        this.delay = delay;
    }

    public TimeSpan GetDelay() => delay;

    public DateTime GetLastTriggered() => lastTriggered;

    public void Fire()
    {
        lastTriggered = DateTime.Now;
        source.OnNext(true);
    }
}
