/*
 * Wraps several kinds of work into one body delegate that receives the job: an async function, a
 * synchronous action, an enumerator, or a static or instance method found by name. ExecuteAsync
 * then runs every kind the same way and keeps the outcome in result. Synchronous bodies finish at
 * once through Task.FromResult, and actions produce default(T). WaitForValue hands out result only
 * after successful completion. Evaluate, GetStateObject and ExecuteAsync2 request execution while
 * the job is not stopped, then return result.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Threading.Tasks;

/// <summary>
/// Background job that runs a delegate, a reflected method or an enumerator and keeps its result.
/// </summary>
internal sealed class DelegateJob<T> : BackgroundJob
{
    private readonly Func<BackgroundJob, Task<T>> body;
    private T result;

    public DelegateJob(Func<BackgroundJob, Task<T>> body)
    {
        this.body = body;
    }

    public DelegateJob(Func<Task<T>> func)
    {
        body = job => func();
    }

    public DelegateJob(Action<BackgroundJob> action)
    {
        body = job =>
        {
            action(job);
            return Task.FromResult(default(T));
        };
    }

    public DelegateJob(Action action)
    {
        body = job =>
        {
            action();
            return Task.FromResult(default(T));
        };
    }

    public DelegateJob(IEnumerator enumerator)
    {
        // The enumerator is not stepped. It is returned as the result itself, cast through object,
        // so a T it cannot convert to fails when the job executes.
        body = job => Task.FromResult((T)(object)enumerator);
    }

    public DelegateJob(Type type, string methodName, params object[] args)
    {
        // The lookup covers public and non-public static methods and happens in the constructor,
        // so an unknown name throws immediately rather than when the job runs.
        MethodInfo method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
        if (method == null)
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973128647), StringResolver.ResolveString(-1973128234));
        }
        body = job => Task.FromResult((T)method.Invoke(null, args));
    }

    public DelegateJob(object target, string methodName, params object[] args)
    {
        MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
        if (method == null)
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973128647), StringResolver.ResolveString(-1973128234));
        }
        body = job => Task.FromResult((T)method.Invoke(target, args));
    }

    protected override async Task ExecuteAsync()
    {
        // result is assigned only once the body's task completes, so readers see default(T) until
        // then.
        result = await body(this);
    }

    public override Task<TResult> RequestAsync<TResult>()
    {
        WaitCount--;
        return (Task<TResult>)(object)ExecuteAsync2();
    }

    public override TResult WaitFor<TResult>(float timeout)
    {
        WaitCount--;
        return WaitForValue<TResult>(timeout, default(TResult));
    }

    public override TResult WaitForValue<TResult>(float timeout, TResult defaultValue)
    {
        // The wait happens only while the job is unfinished. A job that failed, or is still
        // running after the timeout, yields defaultValue.
        if (!IsFinished())
        {
            WaitFor(timeout);
        }
        if (IsCompletedSuccessfully())
        {
            return (TResult)(object)result;
        }
        return defaultValue;
    }

    public override object GetStateObject()
    {
        if (!IsStopped())
        {
            RequestAsync();
        }
        return result;
    }

    public async Task<T> ExecuteAsync2()
    {
        if (!IsStopped())
        {
            await RequestAsync();
        }
        return result;
    }

    public T Evaluate()
    {
        if (!IsStopped())
        {
            RequestAsync();
        }
        return result;
    }
}
