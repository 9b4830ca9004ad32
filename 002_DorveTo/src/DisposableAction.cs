/*
 * Wraps a delegate so that disposing the object runs it, for example at the end of a using block.
 * Empty gives an instance whose action does nothing.
 */
using System;

internal sealed class DisposableAction : IDisposable
{
    private readonly Action _action;

    public DisposableAction(Action action)
    {
        _action = action;
    }

    public Action GetDisposeAction()
    {
        return _action;
    }

    public static DisposableAction Create(Action action)
    {
        return new DisposableAction(action);
    }

    public static DisposableAction Empty()
    {
        return new DisposableAction(() => { });
    }

    /// <summary>
    /// Runs the stored action on every call, not only the first.
    /// </summary>
    public void Dispose()
    {
        GetDisposeAction()();
    }
}
