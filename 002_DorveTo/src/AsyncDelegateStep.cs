/*
 * Wraps a delegate or a reflected method as a BackgroundJob, which ExecuteAsync awaits with the
 * job itself as the argument. Each constructor turns its input into one Func<BackgroundJob, Task>.
 * Synchronous forms return an already completed task. The reflection constructors look the method
 * up once, when the step is built, and bind its arguments then. The request and wait overrides
 * lower WaitCount and return default values instead of any result from the step.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;

internal sealed class AsyncDelegateStep : BackgroundJob
{
    /// <summary>
    /// The one form every constructor stores. Parameterless overloads ignore the job passed in.
    /// </summary>
    private readonly Func<BackgroundJob, Task> stepDelegate;

    public AsyncDelegateStep(Func<BackgroundJob, Task> step)
    {
        stepDelegate = step;
    }

    public AsyncDelegateStep(Func<Task> step)
    {
        stepDelegate = job => step();
    }

    public AsyncDelegateStep(Action<BackgroundJob> step)
    {
        stepDelegate = job =>
        {
            // Exceptions from a synchronous step are thrown from the delegate call. Because
            // ExecuteAsync is async, they surface through its task.
            step(job);
            return Task.CompletedTask;
        };
    }

    public AsyncDelegateStep(Action step)
    {
        stepDelegate = job =>
        {
            step();
            return Task.CompletedTask;
        };
    }

    public AsyncDelegateStep(Type type, string methodName, params object[] arguments)
    {
        // Looks only among static methods, public or not. Type.GetMethod by name throws
        // AmbiguousMatchException when the name is overloaded.
        MethodInfo method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
        if (method == null)
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973128647), StringResolver.ResolveString(-1973128234));
        }
        stepDelegate = job =>
        {
            // The same captured arguments array is passed on every run, and the return value is
            // discarded.
            method.Invoke(null, arguments);
            return Task.CompletedTask;
        };
    }

    public AsyncDelegateStep(object instance, string methodName, params object[] arguments)
    {
        // The lookup uses the instance's runtime type, so a null instance fails here.
        MethodInfo method = instance.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
        if (method == null)
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973128647), StringResolver.ResolveString(-1973128234));
        }
        stepDelegate = job =>
        {
            method.Invoke(instance, arguments);
            return Task.CompletedTask;
        };
    }

    protected override async Task ExecuteAsync()
    {
        await stepDelegate(this);
    }

    public override async Task<TResult> RequestAsync<TResult>()
    {
        WaitCount = WaitCount - 1;
        await ProcessAsync();
        return default(TResult);
    }

    public override TResult WaitFor<TResult>(float timeout)
    {
        WaitCount--;
        return WaitForValue<TResult>(timeout, default(TResult));
    }

    /// <summary>
    /// Waits only if not yet finished. Returns the default once the step has completed successfully
    /// (stopped without being signalled), otherwise the given value.
    /// </summary>
    public override TResult WaitForValue<TResult>(float timeout, TResult value)
    {
        if (!IsFinished())
        {
            WaitFor(timeout);
        }
        if (IsCompletedSuccessfully())
        {
            return default(TResult);
        }
        return value;
    }

    public override object GetStateObject()
    {
        if (!IsStopped())
        {
            // The returned task is not awaited.
            RequestAsync();
        }
        return null;
    }

    public async Task ProcessAsync()
    {
        if (!IsStopped())
        {
            await RequestAsync();
        }
    }
}
