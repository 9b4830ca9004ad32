using System;
using System.Threading;

/// <summary>
/// Runs OnExecute with the state given at construction when first disposed; later disposals do
/// nothing.
/// </summary>
internal abstract class DeferredOperation<T> : IDisposable
{
    private T _state;
    private int _disposed;

    protected DeferredOperation(T state)
    {
        _state = state;
    }

    public bool IsDisposed => Volatile.Read(ref _disposed) != 0;

    protected abstract void OnExecute(T state);

    public void Dispose()
    {
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
        {
            return;
        }
        T state = _state;
        _state = default(T);
        OnExecute(state);
    }
}
