using System;
using System.Threading;

/// <summary>
/// Runs an action when disposed, once however often it is disposed.
/// </summary>
internal sealed class ActionDisposable : IDisposable
{
    private Action _action;

    private ActionDisposable(Action action)
    {
        _action = action;
    }

    public static IDisposable Create(Action action)
    {
        return new ActionDisposable(action);
    }

    public void Dispose()
    {
        Interlocked.Exchange(ref _action, null)?.Invoke();
    }
}
