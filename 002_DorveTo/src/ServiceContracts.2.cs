/*
 * Declares small service contracts: a byte transform, a retry runner, lookups by id or by index,
 * and loaders and processors that return ApiResponse under a CancellationToken. The rest cover
 * enable switches, observable flags, a signing key provider, status and progress reporting,
 * dynamic member access, type-name binding and connection state. IKeyCodec and IStatusReporter are
 * public; the rest are internal.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

public interface IKeyCodec
{
    string GetDisplayName();

    string GetDescription();

    byte[] Transform(byte[] data);
}

internal interface IRetryRunner
{
    Task<bool> TryAcquire();

    /// <summary>
    /// The action is handed a Func&lt;bool&gt; that it can call during an attempt, and its
    /// Task&lt;bool&gt; result goes back to the runner.
    /// </summary>
    Task RunWithRetry(Func<Func<bool>, Task<bool>> action);
}

internal interface ISourceFactory
{
    HeldValue CreateSource();
}

internal interface IEntityLookup
{
    Task<ContactInfo> FindEntityAsync(Guid id);

    Task<ContactInfo> LoadEntityAsync(Guid id);
}

internal interface IItemDispatcher
{
    void AddItem(FomArgs item);

    void RemoveItem(FomArgs item);

    void Undo();

    void Redo();
}

internal interface IFlagProvider2
{
    bool IsEnabled();
}

internal interface IIndexedLookup
{
    DeviceState GetPoint(int index);

    DeviceInfo2 GetItem(int index);

    Guid GetIdentifier(int index);
}

internal interface ICancellableLoader2
{
    Task<ApiResponse> ProcessAsync(CancellationToken cancellationToken);
}

internal interface IStringBatchProcessor
{
    Task ProcessBatchAsync(IReadOnlyCollection<string> items);
}

internal interface ILayerSource
{
    ClientOptions Context();

    Task<ApiResponse> HandleAsync(ConnectionInfo connection, AccountRecord account, CancellationToken cancellationToken);

    Task<ApiResponse> HandleAsync(ConnectionInfo connection, RefreshTokenParameters request, CancellationToken cancellationToken);
}

internal interface ILayerProcessor
{
    ClientOptions GetContext();

    /// <summary>
    /// The four ExecuteAsync overloads differ only in their second parameter, so the compiler picks
    /// one from that argument's static type.
    /// </summary>
    Task<ApiResponse> ExecuteAsync(ConnectionInfo connection, DiagnosticReportWriter writer, CancellationToken cancellationToken);

    Task<ApiResponse> ExecuteAsync(ConnectionInfo connection, NotifierBase notifier, CancellationToken cancellationToken);

    Task<ApiResponse> ExecuteAsync(ConnectionInfo connection, ChangeNotificationSink sink, CancellationToken cancellationToken);

    Task<ApiResponse> ExecuteAsync(ConnectionInfo connection, PasswordHolder password, CancellationToken cancellationToken);
}

internal interface IEnabledSwitch
{
    void SetEnabled(bool enabled);
}

/// <summary>
/// This has the same shape as IEnabledSwitch but is a separate type; a single public SetEnabled
/// method on a class implements both at once.
/// </summary>
internal interface IEnabledToggle
{
    void SetEnabled(bool enabled);
}

internal interface IMessageSender
{
    Task SendAsync(ToolKind tool);
}

internal interface IFlagObservables
{
    IObservable<bool> ObserveFlag();

    /// <summary>
    /// Each tuple pairs a nullable value with a bool, so a null first item is a state distinct from
    /// any actual value.
    /// </summary>
    IObservable<Tuple<int?, bool>> ObserveNullableIndex();

    IObservable<Tuple<bool?, bool>> ObserveNullableFlag();

    IObservable<Tuple<int?, bool>> ObserveSecondaryIndex();
}

internal interface ISigningKeyProvider : ICryptoProviderSource
{
    CngKey Key
    {
        [SecurityCritical]
        get;
    }
}

internal interface ITitleSetter
{
    void SetTitle(string title);
}

public interface IStatusReporter
{
    bool IsCancelled();

    void SetLevel(double level);

    void SetLabel(string label);
}

internal interface IDynamicMemberAccess
{
    /// <summary>
    /// Members are named by string and passed as object, so a misspelt name or a wrong type shows
    /// up at run time, not at compile time.
    /// </summary>
    object GetMember(object target, string name);

    string FormatValue(object value, object format);

    bool IsEqual(object left, object right);

    void SetMember(object target, string name, object value);
}

/// <summary>
/// Because the holder is IDisposable, its lifetime belongs to whoever creates or receives it.
/// </summary>
internal interface INativeHandleHolder : IDisposable
{
    nint GetHandle();
}

internal interface IProgressReporter2
{
    IObservable<double> ObserveProgress();

    Task Begin();

    Task SetProgress(double progress);

    Task Complete();

    Task Cancel();
}

internal interface ITypeNameBinder
{
    Type BindToType(string assemblyName, string typeName);

    /// <summary>
    /// Both names are out parameters, so an implementation must assign each of them before it
    /// returns.
    /// </summary>
    void BindToName(Type serializedType, out string assemblyName, out string typeName);
}

internal interface IConnectionState
{
    IObservable<bool> ObserveBusy();

    IObservable<bool> ObserveConnected();
}
