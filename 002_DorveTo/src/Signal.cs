using System;
using System.Reactive.Linq;

/// <summary>
/// A value that changes over time: a subscriber gets the latest value at once, then each change.
/// </summary>
internal sealed class Signal<T> : IObservable<T>
{
    private readonly IObservable<T> values;

    public Signal(IObservable<T> values)
    {
        this.values = values.Replay(1).RefCount();
    }

    /// <summary>A yes/no/unknown state read off each value.</summary>
    public Signal<bool?> Select(Func<T, bool?> selector)
    {
        return new Signal<bool?>(values.Select(selector));
    }

    /// <summary>A state read off the latest values of both signals, once each has one.</summary>
    public Signal<bool?> Join<TOther>(Signal<TOther> other, Func<T, TOther, bool?> selector)
    {
        return new Signal<bool?>(values.CombineLatest(other.values, selector));
    }

    public IDisposable Subscribe(IObserver<T> observer)
    {
        return values.Subscribe(observer);
    }
}
