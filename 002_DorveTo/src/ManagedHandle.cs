using System;

/// <summary>
/// Represents a value that can be get and set using thread synchronization.
/// </summary>
/// <typeparam name="T0">The type of the value.</typeparam>
internal abstract class ManagedHandle<T0> : IDisposable
{
    private readonly AtomicAction<T0> _value;

    protected ManagedHandle(T0 value)
        => this._value = new AtomicAction<T0>(new Action<T0>(OnRelease), value);

    public bool IsAlive()
    {
        var result = this._value.IsEmpty();
        return result;
    }

    /// <summary>
    /// Disposes of the value this object holds (if it has not yet been disposed of).
    /// </summary>
    public void Dispose()
    {
        var holder = this._value.Take();

        if (holder is null) return;

        holder.Invoke();
    }

    /// <summary>
    /// Sets the value this object holds.
    /// </summary>
    protected bool TryUpdate(Func<T0, T0> function)
    {
        var result = this._value.PushTransform(function);
        return result;
    }

    /// <summary>
    /// The action to take to dispose of the value this object holds.
    /// </summary>
    protected abstract void OnRelease(T0 value);
}
