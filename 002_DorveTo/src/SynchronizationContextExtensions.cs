/*
 * Runs a delegate on a SynchronizationContext through Send, which waits until the delegate
 * finishes. The generic form returns the delegate's result.
 */
using System;
using System.Threading;

internal static class SynchronizationContextExtensions
{
    public static void RunOnContext(this SynchronizationContext context, Action action)
    {
        context.Send(state => ((Action)state)(), action);
    }

    public static T RunOnContext<T>(this SynchronizationContext context, Func<T> func)
    {
        T result = default(T);
        // The lambda writes the captured local, which is set once Send returns.
        context.Send(state => result = ((Func<T>)state)(), func);
        return result;
    }
}
