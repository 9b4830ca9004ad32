/*
 * Runs a dedicated background STA thread at highest priority that drives a frame loop. Each frame
 * begins a logger frame, starts a session step without waiting for it, sleeps out the rest of a 10
 * ms budget, then ends the frame and passes any name it returns to the string handler.
 * RegisterWaitHandle must come first: it creates the thread, whose synchronization context and
 * task scheduler exist only after the passed wait handle is signalled. Background work is run
 * inline when already on that context, otherwise queued to its scheduler and tracked in a locked
 * set. Faults from session steps are pushed to the unhandled-exception observable, and
 * WaitForShutdown cancels the loop and joins the thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Exception;
using DorveTo.Core.Data.Base.Disposables.Disposable;

internal sealed class StaThreadHost : IUnhandledExceptionRelay, IUnhandledExceptionSource, ITaskScheduling
{
    /// <summary>
    /// Frame budget. For example, a pump taking 4 ms leaves a 6 ms sleep, while one taking 12 ms
    /// leaves none.
    /// </summary>
    private readonly TimeSpan MessagePumpDelay = TimeSpan.FromSeconds(0.01);

    private readonly IStringHandler tweakProvider;
    private readonly IResettable2 frameResetter;
    private readonly ExtentTarget logger;
    private readonly ITracingScope tracer;
    private readonly IBufferSink2 pumpMessager;

    /// <summary>
    /// Background tasks still being awaited. They are added and removed under tasksLock because
    /// callers may be on any thread.
    /// </summary>
    private readonly HashSet<Task> tasks = new HashSet<Task>();
    private readonly object tasksLock = new object();

    private IntPtr mainWindowHandle;
    private Thread thread;
    private CancellationTokenSource cancellationTokenSource;

    /// <summary>
    /// Session steps are started without awaiting, so one may still be pending when the next frame
    /// begins. This flag makes that frame skip starting another.
    /// </summary>
    private bool sessionStepRunning;
    /// <summary>
    /// Set before the pump's exception is rethrown out of the frame. While set, frames skip the
    /// reset and the pump.
    /// </summary>
    private bool messagePumpFaulted;

    private SynchronizationContext synchronizationContext;
    private TaskScheduler computingThreadTaskScheduler;
    /// <summary>
    /// Receives the exception of each faulted session step, exposed through
    /// UnhandledExceptionObservable.
    /// </summary>
    private readonly ISubject<Exception> unhandledExceptionSubject = new Subject<Exception>();
    private readonly string threadName = StringResolver.ResolveString(-1973128488);

    IObservable<Exception> IUnhandledExceptionSource.UnhandledExceptionObservable => unhandledExceptionSubject;

    private string ThreadName => threadName;
    private SynchronizationContext SynchronizationContext
    {
        get => synchronizationContext;
        set => synchronizationContext = value;
    }

    private TaskScheduler ComputingThreadTaskScheduler
    {
        get => computingThreadTaskScheduler;
        set => computingThreadTaskScheduler = value;
    }

    public StaThreadHost(IStringHandler tweakProvider, IResettable2 frameResetter, ExtentTarget logger, ITracingScope tracer, IBufferSink2 pumpMessager)
    {
        this.tweakProvider = tweakProvider;
        this.frameResetter = frameResetter;
        this.logger = logger;
        this.tracer = tracer;
        this.pumpMessager = pumpMessager;
    }

    /// <summary>
    /// Fields used by the loop and by WaitForShutdown are assigned here, so this must run before
    /// them. The new thread signals eventWaitHandle once its context and scheduler are set.
    /// </summary>
    void IUnhandledExceptionRelay.RegisterWaitHandle(IntPtr mainWindowHandle, EventWaitHandle eventWaitHandle)
    {
        this.mainWindowHandle = mainWindowHandle;

        cancellationTokenSource = new CancellationTokenSource();

        thread = new Thread(Run)
        {
            IsBackground = true,
            Priority = ThreadPriority.Highest,
            Name = ThreadName
        };

        // The apartment state has to be set before Start, because the thread's apartment is fixed
        // once it starts.
        thread.SetApartmentState(ApartmentState.STA);

        var startArgs = new ThreadStartArgs();
        startArgs.SetCancellationToken(cancellationTokenSource.Token);
        startArgs.SetWaitHandle(eventWaitHandle);
        thread.Start(startArgs);
    }

    async Task IUnhandledExceptionRelay.WaitForShutdown()
    {
        // The loop checks the token only between frames, so the current frame finishes before the
        // thread exits.
        cancellationTokenSource.Cancel();

        // Join blocks a pool thread rather than the caller's own thread.
        await Task.Run(() => thread.Join());
    }

    private void Run(object parameter)
    {
        OperationTracker.RunOnCurrentThread(async delegate
        {
            SynchronizationContext = OperationTracker.GetInstance().CreateSynchronizationContext();
            // The scheduler wraps whatever context is current on this thread at this point, which
            // is why the context is assigned first.
            ComputingThreadTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            SessionManager.GetSession().GetType();

            var args = (ThreadStartArgs)parameter;

            var cancellationToken = args.GetCancellationToken();
            // Signalled only after both properties are assigned, so a waiter that then calls
            // GetTaskScheduler or GetSyncContext gets non-null values.
            args.GetWaitHandle().Set();

            pumpMessager.Write(mainWindowHandle);

            while (!cancellationToken.IsCancellationRequested)
            {
                logger.BeginFrame();

                var sleepTime = await TimeProvideMessagePumpFrameAsync();

                if (sleepTime > TimeSpan.Zero)
                {
                    using (this.tracer.BeginScope(StringResolver.ResolveString(-1973128928)))
                    {
                        Thread.Sleep(sleepTime);
                    }
                }

                // A non-empty name returned here is forwarded to the string handler. An empty or
                // null one is ignored.
                var threadNotProcessingMessageName = logger.EndFrame();

                if (!string.IsNullOrEmpty(threadNotProcessingMessageName))
                {
                    tweakProvider.Handle(threadNotProcessingMessageName);
                }
            }

            // Reached only after cancellation ends the loop.
            await pumpMessager.FlushAsync();
        });
    }

    private async Task<TimeSpan> TimeProvideMessagePumpFrameAsync()
    {
        // The measured time covers both the reset and the pump, so the sleep tops the whole frame
        // up to MessagePumpDelay.
        var stopwatch = Stopwatch.StartNew();

        if (!messagePumpFaulted)
        {
            try
            {
                frameResetter.Reset();
                using (tracer.BeginScope(StringResolver.ResolveString(-1973128505)))
                {
                    await PumpMessagesAsync();
                }
            }
            catch (Exception)
            {
                messagePumpFaulted = true;
                throw;
            }
        }

        stopwatch.Stop();
        var sleepTime = MessagePumpDelay - stopwatch.Elapsed;

        // Negative leftovers are clamped so the caller's sleep check sees zero.
        return sleepTime > TimeSpan.Zero ? sleepTime : TimeSpan.Zero;
    }

    private async Task PumpMessagesAsync()
    {
        // The step is deliberately not awaited. The continuation runs only on a fault and forwards
        // it to the observable.
        RunSessionStepAsync().ContinueWith(ExceptionPump, TaskContinuationOptions.OnlyOnFaulted);

        // Yields through the current synchronization context, so the frame continues only after
        // re-entering it.
        await Task.Yield();
    }

    TaskScheduler ITaskScheduling.GetTaskScheduler()
    {
        return ComputingThreadTaskScheduler;
    }

    SynchronizationContext ITaskScheduling.GetSyncContext()
    {
        return SynchronizationContext;
    }

    Task ITaskScheduling.RunOnUi(Action action)
    {
        return ScheduleJob(action).RequestAsync();
    }

    Task ITaskScheduling.RunOnUiAsync(Func<Task> action)
    {
        return ScheduleJob(action).RequestAsync();
    }

    Task<T> ITaskScheduling.RunOnUiAsync<T>(Func<Task<T>> action)
    {
        // Unlike the non-generic overloads, this one calls the session dispatcher directly instead
        // of going through ScheduleJob.
        return SessionManager.GetSession().Schedule(action).RequestAsync<T>();
    }

    void ITaskScheduling.FireAndForget(Func<Task> action)
    {
        // The returned step is discarded, so the caller cannot observe completion or faults.
        ScheduleJob(action);
    }

    Task ITaskScheduling.RunBackground(Action action)
    {
        return InvokeAsyncInternal(action);
    }

    Task<T> ITaskScheduling.RunBackgroundResult<T>(Func<T> action)
    {
        return InvokeAsyncInternal(action);
    }

    private static BackgroundJob ScheduleJob(Action action)
    {
        QueuedWorkDispatcher dispatcher = SessionManager.GetSession();
        return dispatcher.Schedule(action);
    }

    private static AsyncDelegateStep ScheduleJob(Func<Task> action)
    {
        QueuedWorkDispatcher dispatcher = SessionManager.GetSession();
        return dispatcher.Schedule(action);
    }

    async Task InvokeAsyncInternal(Action action)
    {
        // When already on the loop's context, the action runs synchronously instead of being
        // queued behind the frame that is running now.
        if (SynchronizationContext.Current == SynchronizationContext)
        {
            action();
        }
        else
        {
            var task = new TaskFactory(ComputingThreadTaskScheduler).StartNew(action);

            // The scope adds the task on creation and removes it on dispose. Because of the using
            // block, removal also happens when the task faults and the await throws.
            using (ActionScope2.Create(() => AddTask(task), () => RemoveTask(task)))
            {
                await task;
            }
        }
    }

    private async Task<T> InvokeAsyncInternal<T>(Func<T> action)
    {
        if (SynchronizationContext.Current == SynchronizationContext)
        {
            return action();
        }
        else
        {
            var task = new TaskFactory(ComputingThreadTaskScheduler).StartNew(action);

            using (ActionScope2.Create(() => AddTask(task), () => RemoveTask(task)))
            {
                return await task;
            }
        }
    }

    private void AddTask(Task task)
    {
        lock (tasksLock)
        {
            tasks.Add(task);
        }
    }

    private void RemoveTask(Task task)
    {
        lock (tasksLock)
        {
            tasks.Remove(task);
        }
    }

    /// <summary>
    /// Awaits SessionManager.CloseAsync. The finally clears the flag even on a fault, so a failed
    /// step does not block later frames.
    /// </summary>
    private async Task RunSessionStepAsync()
    {
        if (!sessionStepRunning)
        {
            sessionStepRunning = true;
            try
            {
                await SessionManager.CloseAsync();
            }
            finally
            {
                sessionStepRunning = false;
            }
        }
    }

    private void ExceptionPump(Task task)
    {
        // Task.Exception is the AggregateException wrapping the step's fault.
        unhandledExceptionSubject.OnNext(task.Exception);
    }

    /// <summary>
    /// Bundles the token and wait handle into the single object that Thread.Start passes to Run.
    /// </summary>
    private sealed class ThreadStartArgs
    {
        private CancellationToken cancellationToken;
        private EventWaitHandle waitHandle;

        public CancellationToken GetCancellationToken()
        {
            return cancellationToken;
        }

        public void SetCancellationToken(CancellationToken value)
        {
            cancellationToken = value;
        }

        public EventWaitHandle GetWaitHandle()
        {
            return waitHandle;
        }

        public void SetWaitHandle(EventWaitHandle value)
        {
            waitHandle = value;
        }
    }
}
