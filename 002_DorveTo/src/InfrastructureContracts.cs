/*
 * Declares service contracts for log entries, toggles and flags exposed as IObservable<bool>, item
 * lookup, imports, async counters, progress-reporting steps, a type registry, UI and background
 * scheduling, plugin hosting, filter chains and timer-like event sources. It also declares a
 * factory for window builders and bindings. Each member is a signature only, so threading and
 * lifetime rules sit with the implementations.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

internal interface ILogEntry
{
    DateTime GetTimestamp();
    App.Views.MessageSeverity Level { get; }
    string Message { get; }
    string GetSource();
}

internal interface IToggleSource
{
    Task SetEnabledAsync(bool enabled);
    IObservable<bool> ObserveEnabled();
}

internal interface IItemLookup
{
    Document2 FindItem(string key);
    Document2 FindItemOrDefault(string key);
}

internal interface IMessageFactory
{
    ImportResult Import(string path);
}

internal interface IAsyncCounter
{
    Task IncrementAsync(int amount);
    Task DecrementAsync(int amount);
    Task ResetAsync(int value);
    Task SetAsync(int value);
}

internal interface IStepRunner
{
    /// <summary>
    /// onProgress takes a double and returns a Task, so the runner can await each progress
    /// callback.
    /// </summary>
    Task RunAsync(HighlightFeature feature, Func<double, Task> onProgress);
}

/// <summary>
/// ITypeRegistry is the only public interface in this file; the two-parameter RegisterMapping uses
/// its where constraint to require that TImplementation is assignable to TInterface.
/// </summary>
public interface ITypeRegistry
{
    void RegisterSingleton<TClass>();
    void RegisterMapping<TClass>();
    void RegisterMapping<TInterface, TImplementation>() where TImplementation : TInterface;
    T Resolve<T>();
}

internal interface IStateNotifier
{
    IObservable<bool> ObserveFlagA();
    IObservable<bool> ObserveFlagB();
}

internal interface ITaskScheduling
{
    /// <summary>
    /// A TaskScheduler and a SynchronizationContext are both exposed; the RunOnUi and RunBackground
    /// members take sync or async delegates and return Tasks, while FireAndForget returns void, so
    /// the caller gets no Task to await.
    /// </summary>
    TaskScheduler GetTaskScheduler();
    SynchronizationContext GetSyncContext();
    Task RunOnUi(Action action);
    Task RunOnUiAsync(Func<Task> action);
    Task<T> RunOnUiAsync<T>(Func<Task<T>> action);
    void FireAndForget(Func<Task> action);
    Task RunBackground(Action action);
    Task<T> RunBackgroundResult<T>(Func<T> action);
}

internal interface IPluginHost
{
    ProjectItemEntry LoadPlugin(NamedCount count, string name, IEnumerable<string> arguments);
    void ApplySettings(IDictionary<string, string> settings);
    void Attach(ProjectItemEntry entry, AxisKind axis, ErrorCategory category, string name, string description);
    IEnumerable<IKeyValueStore> GetPlugins();
}

internal interface IFilterChain
{
    IEndpointClient ApplyFilter(HostContext2 context, ReportSettings settings, RenderSession session);
    bool IsEnabled();
    bool IsDirty();
    bool IsValid();
}

internal interface IResettable
{
    void Reset();
}

/// <summary>
/// Each Add method has a matching Remove method; tick and stop handlers use EventArgs, and change
/// and error handlers use IntervalEventArgs.
/// </summary>
internal interface IEventSource : IWindowHost, IDisposable
{
    void Start();
    void StartWithDelay(double delay);
    void Pause();
    void Resume();
    void AddTickHandler(EventHandler<EventArgs> handler);
    void RemoveTickHandler(EventHandler<EventArgs> handler);
    void AddStopHandler(EventHandler<EventArgs> handler);
    void RemoveStopHandler(EventHandler<EventArgs> handler);
    void AddChangeHandler(EventHandler<IntervalEventArgs> handler);
    void RemoveChangeHandler(EventHandler<IntervalEventArgs> handler);
    void AddErrorHandler(EventHandler<IntervalEventArgs> handler);
    void RemoveErrorHandler(EventHandler<IntervalEventArgs> handler);
}

internal interface IBuilderFactory : IDisposable
{
    IWindowHost CreateBuilder(int x, int y, int width, int height, string title, AssemblyInfo assembly, CreateFlags flags, ScreenCell cell);
    ICoordinateConverter GetCoordinateConverter();
    IBinding Bind(AssemblyInfo assembly, INativeHandleHolder holder, IBinding parent, bool shared, int width, int height, CommandOptions options);
    IBinding BindAlt(NativeHandle4 handle, INativeHandleHolder holder, IBinding parent, bool shared, int width, int height, CommandOptions options);
    Factories.ObservationSet GetWriter();
    IReader GetReader();
    IPointSource GetPointSource();
    ILookupTable GetContext();
    IIndexedLookup GetSession();
    /// <summary>
    /// Dispose5 takes a separate IDisposable argument and is distinct from the factory's own
    /// Dispose, which comes from IDisposable.
    /// </summary>
    void Dispose5(IDisposable disposable);
}
