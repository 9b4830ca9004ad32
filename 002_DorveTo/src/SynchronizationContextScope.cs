/*
 * Runs a delegate under a chosen SynchronizationContext, or under none for Run, by installing that
 * context in the constructor and putting the previous one back in OnExecute.
 */
using System;
using System.Threading;

internal sealed class SynchronizationContextScope : DeferredOperation<object>
{
    private readonly SynchronizationContext previousContext;

    private SynchronizationContextScope(SynchronizationContext context) : base(new object())
    {
        // Captured before the swap; reading it afterward would store the new context, leaving
        // OnExecute nothing else to restore.
        previousContext = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(context);
    }

    protected override void OnExecute(object state)
    {
        SynchronizationContext.SetSynchronizationContext(previousContext);
    }

    public static void Run(Action action)
    {
        // Null clears the current context, so awaits inside the action do not post their
        // continuations back to the caller's context.
        using (new SynchronizationContextScope(null))
        {
            action();
        }
    }

    public static T Run<T>(Func<T> func)
    {
        using (new SynchronizationContextScope(null))
        {
            return func();
        }
    }

    public static void RunOn(SynchronizationContext context, Action action)
    {
        using (new SynchronizationContextScope(context))
        {
            action();
        }
    }

    public static T RunOn<T>(SynchronizationContext context, Func<T> func)
    {
        using (new SynchronizationContextScope(context))
        {
            return func();
        }
    }
}
