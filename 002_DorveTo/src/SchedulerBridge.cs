/*
 * Forwards UI, background and fire-and-forget scheduling to one ITaskScheduling host held in a
 * static field. SetHost must run before any other member, because each member reads the host when
 * called and a null host makes the call throw.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

internal static class SchedulerBridge
{
    private static ITaskScheduling host;

    private static ITaskScheduling GetHost()
    {
        return host;
    }

    public static void SetHost(ITaskScheduling value)
    {
        host = value;
    }

    public static TaskScheduler GetTaskScheduler()
    {
        return GetHost().GetTaskScheduler();
    }

    public static SynchronizationContext GetSyncContext()
    {
        return GetHost().GetSyncContext();
    }

    public static Task ScheduleAction(Action action)
    {
        return GetHost().RunOnUi(action);
    }

    public static Task ScheduleTaskFunc(Func<Task> function)
    {
        return GetHost().RunOnUiAsync(function);
    }

    public static void PostTaskFunc(Func<Task> function)
    {
        GetHost().FireAndForget(function);
    }

    public static Task ScheduleAsync(Action action)
    {
        return GetHost().RunBackground(action);
    }

    public static IObservable<TSource> ShareSelectMany<TSource>(this IObservable<TSource> source)
    {
        // Each value is re-emitted from a host background run. Rx completes each inner sequence
        // when that run's task ends, and Publish with RefCount lets all subscribers share one
        // upstream subscription.
        return source
            .SelectMany(value => Observable.Create<TSource>(observer => GetHost().RunBackground(() => observer.OnNext(value))))
            .Publish()
            .RefCount();
    }

    public static IObservable<TSource> MakeDeferred<TSource>(this IObservable<TSource> source)
    {
        // Each value reaches the observer inside a host background run instead of directly within
        // the source's OnNext call.
        return Observable.Create<TSource>(observer => source.Subscribe(value =>
        {
            GetHost().RunBackground(() => observer.OnNext(value));
        }));
    }
}
