internal sealed partial class DropboxConnectionService : IDropboxService2 {
    private readonly IAsyncSignal _signal;
    private readonly IDropboxService _dropboxService;
    private readonly DropboxConnectionStore _connectionStore;
    private readonly IDropboxConnectionService _connectionService;
    private readonly IObservableNotifier _notifier;
    private readonly AccountEvents _accountEvents;
    private readonly System.IObservable<AvailableAndConnectedDropboxConnections> _connections;
    private readonly System.IObservable<bool> _authorized;
    /// <summary>
    /// Plain subject with no replay, so subscribers only see connection changes raised after they
    /// subscribe.
    /// </summary>
    private readonly System.Reactive.Subjects.ISubject<bool> _connected = new System.Reactive.Subjects.Subject<bool>();
    /// <summary>
    /// Replays the last reported error to late subscribers; a null entry means the error was
    /// cleared or the installer path was not taken.
    /// </summary>
    private readonly System.Reactive.Subjects.ISubject<System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError>> _errors = new System.Reactive.Subjects.ReplaySubject<System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError>>(1);

    public DropboxConnectionService(IAsyncSignal signal, IDropboxService dropboxService, IDropboxConnectionService connectionService, DropboxConnectionStore connectionStore, AccountEvents accountEvents, IObservableNotifier notifier) {
        _signal = signal;
        _dropboxService = dropboxService;
        _connectionService = connectionService;
        _connectionStore = connectionStore;
        _accountEvents = accountEvents;
        _notifier = notifier;
        // Every connection-pair change is rebuilt into a snapshot, with sync-app status checked
        // when nothing is connected.
        System.IObservable<AvailableAndConnectedDropboxConnections> fromPairs = System.Reactive.Linq.Observable.Select<DorveTo.Core.Common.Domain.Storage.ConnectedDropboxConnectionsPair, AvailableAndConnectedDropboxConnections>(connectionService.ObserveConnectionPairs(), pair => CreateFromPair(pair));
        // Reported errors are turned into snapshots too, so both sources feed one stream.
        System.IObservable<AvailableAndConnectedDropboxConnections> fromErrors = System.Reactive.Linq.Observable.Select<System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError>, AvailableAndConnectedDropboxConnections>(_errors, MapError);
        // CreateFromError returns null when a connected pair has no error and a refresh was
        // requested instead; those nulls are dropped here.
        _connections = System.Reactive.Linq.Observable.Where<AvailableAndConnectedDropboxConnections>(System.Reactive.Linq.Observable.Merge<AvailableAndConnectedDropboxConnections>(fromPairs, fromErrors), connections => connections != null);
        // This subscribes to the pair source a second time, independently of the connections
        // stream.
        _authorized = System.Reactive.Linq.Observable.Select<DorveTo.Core.Common.Domain.Storage.ConnectedDropboxConnectionsPair, bool>(connectionService.ObserveConnectionPairs(), pair => {
            // A pair that already has a connected account reports false; otherwise the result
            // follows whether sync is enabled.
            if (pair.HasConnectedDropboxConnection) {
                return false;
            }
            return _dropboxService.IsSyncEnabled();
        });
    }

    System.IObservable<bool> IDropboxService2.ObserveConnected() {
        return GetConnectedObservable();
    }

    System.IObservable<AvailableAndConnectedDropboxConnections> IDropboxService2.ObserveConnections() {
        return GetConnectionsObservable();
    }

    System.IObservable<bool> IDropboxService2.ObserveAuthorized() {
        return GetAuthorizedObservable();
    }

    private System.IObservable<AvailableAndConnectedDropboxConnections> GetConnectionsObservable() {
        return _connections;
    }

    private System.IObservable<bool> GetConnectedObservable() {
        return _connected;
    }

    private System.IObservable<bool> GetAuthorizedObservable() {
        return _authorized;
    }

    /// <summary>
    /// The call goes through the command aspect, which then invokes AuthorizeCoreAsync through
    /// ConnectBinding.
    /// </summary>
    async System.Threading.Tasks.Task IDropboxService2.ConnectStorageToDorveTo() {
        PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl interceptionArgs = new PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl(this, PostSharp.Aspects.Arguments.Empty);
        interceptionArgs.DeclarationIdentifier = new PostSharp.Reflection.DeclarationIdentifier(2892243694536687623L);
        interceptionArgs.Method = CommandAspectRegistry.CommandMethodHandle01;
        interceptionArgs.TypedBinding = ConnectBinding.Instance;
        await CommandAspectRegistry.CommandAspect01.OnInvokeAsync(interceptionArgs);
    }

    /// <summary>
    /// The command aspect receives the connection as its single argument and then calls
    /// ApplyConnectionAsync through RefreshTokenBinding.
    /// </summary>
    async System.Threading.Tasks.Task IDropboxService2.ConnectAsync(DorveTo.Core.Common.Domain.Storage.DropboxConnection connection) {
        PostSharp.Aspects.Internals.Arguments<DorveTo.Core.Common.Domain.Storage.DropboxConnection> arguments = new PostSharp.Aspects.Internals.Arguments<DorveTo.Core.Common.Domain.Storage.DropboxConnection>();
        arguments.Arg0 = connection;
        PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl interceptionArgs = new PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl(this, arguments);
        interceptionArgs.DeclarationIdentifier = new PostSharp.Reflection.DeclarationIdentifier(2892243694536687624L);
        interceptionArgs.Method = CommandAspectRegistry.CommandMethodHandle02;
        interceptionArgs.TypedBinding = RefreshTokenBinding.Instance;
        await CommandAspectRegistry.CommandAspect02.OnInvokeAsync(interceptionArgs);
    }

    /// <summary>
    /// Both arguments are packed in order, storage type first and then error, to match the casts in
    /// StorageChangeBinding.
    /// </summary>
    async System.Threading.Tasks.Task IDropboxService2.ReportErrorAsync(DorveTo.Core.Common.Domain.Storage.StorageType storageType, System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError> error) {
        PostSharp.Aspects.Internals.Arguments<DorveTo.Core.Common.Domain.Storage.StorageType, System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError>> arguments = new PostSharp.Aspects.Internals.Arguments<DorveTo.Core.Common.Domain.Storage.StorageType, System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError>>();
        arguments.Arg0 = storageType;
        arguments.Arg1 = error;
        PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl interceptionArgs = new PostSharp.Aspects.Internals.AsyncMethodInterceptionArgsImpl(this, arguments);
        interceptionArgs.DeclarationIdentifier = new PostSharp.Reflection.DeclarationIdentifier(2892243694536687625L);
        interceptionArgs.Method = CommandAspectRegistry.CommandMethodHandle03;
        interceptionArgs.TypedBinding = StorageChangeBinding.Instance;
        await CommandAspectRegistry.CommandAspect03.OnInvokeAsync(interceptionArgs);
    }

    /// <summary>
    /// Launches an external process; if it cannot be started, the exception reaches the
    /// error-reporting caller.
    /// </summary>
    private static void StartSyncAppInstaller() {
        System.Diagnostics.Process.Start(StringResolver.ResolveString(-1973052236), StringResolver.ResolveString(-1973052349));
    }

    /// <summary>
    /// With no connected account, a missing error falls back to the sync-app check, which may
    /// itself be null.
    /// </summary>
    private AvailableAndConnectedDropboxConnections CreateFromError(System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError> error) {
        DropboxErrorHolder errorHolder = null;
        DorveTo.Core.Common.Domain.Storage.ConnectedDropboxConnectionsPair pair = _connectionService.GetConnectedPair();
        if (!(pair?.HasConnectedDropboxConnection ?? false)) {
            System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError> connectionError = error.HasValue ? error : GetSyncAppError();
            DropboxErrorHolder holder = new DropboxErrorHolder();
            holder.SetConnectionError(connectionError);
            errorHolder = holder;
        } else if (error.HasValue) {
            if (pair.TeamAccount != null) {
                pair.TeamAccount.Error = error;
            }
            if (pair.PersonalAccount != null) {
                pair.PersonalAccount.Error = error;
            }
        } else {
            _connectionService.Refresh();
            return null;
        }
        AvailableAndConnectedDropboxConnections result = new AvailableAndConnectedDropboxConnections();
        result.SetDropboxSession(errorHolder);
        result.SetConnectionsPair(pair);
        return result;
    }

    private AvailableAndConnectedDropboxConnections CreateFromPair(DorveTo.Core.Common.Domain.Storage.ConnectedDropboxConnectionsPair pair) {
        DropboxErrorHolder errorHolder = null;
        // A null pair counts as not connected, so the snapshot still carries sync-app status.
        if (!(pair?.HasConnectedDropboxConnection ?? false)) {
            System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError> connectionError = GetSyncAppError();
            DropboxErrorHolder holder = new DropboxErrorHolder();
            holder.SetConnectionError(connectionError);
            errorHolder = holder;
        }
        AvailableAndConnectedDropboxConnections result = new AvailableAndConnectedDropboxConnections();
        result.SetDropboxSession(errorHolder);
        result.SetConnectionsPair(pair);
        return result;
    }

    /// <summary>
    /// Order matters: a missing linked account is reported before a disabled sync, so only the
    /// first problem shows.
    /// </summary>
    private System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError> GetSyncAppError() {
        if (!_dropboxService.HasLinkedAccount()) {
            return DorveTo.Core.Common.Domain.Storage.DropboxConnectionError.SyncAppNotInstalled;
        }
        if (!_dropboxService.IsSyncEnabled()) {
            return DorveTo.Core.Common.Domain.Storage.DropboxConnectionError.NoAccountSignedInToSyncApp;
        }
        return null;
    }

    private AvailableAndConnectedDropboxConnections MapError(System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError> error) {
        return CreateFromError(error);
    }

    private System.Threading.Tasks.Task ApplyConnectionAsync(DorveTo.Core.Common.Domain.Storage.DropboxConnection connection) {
        // The account's token is dropped first, then the project lists kept for that account are
        // cleared.
        _connectionStore.RemoveToken(connection.RefreshToken);
        if (connection.AccountType == DorveTo.Core.Common.Domain.Storage.DropboxAccountType.Team) {
            _accountEvents.RefreshCatalog();
        } else if (connection.AccountType == DorveTo.Core.Common.Domain.Storage.DropboxAccountType.Personal) {
            _accountEvents.RefreshDropboxProjects();
        }
        return System.Threading.Tasks.Task.CompletedTask;
    }

    /// <summary>
    /// Runs the Dropbox sign-in; any signal from the notifier while it waits cancels it.
    /// </summary>
    private async System.Threading.Tasks.Task AuthorizeCoreAsync() {
        SubscriptionScope scope = new SubscriptionScope();
        scope.owner = this;
        scope.cancellation = new System.Threading.CancellationTokenSource();
        scope.subscription = System.ObservableExtensions.Subscribe(_notifier.ObserveChanges(), scope.CancelOnSignal);
        System.ValueTuple<string, bool> result = await _dropboxService.GetAccountStatusAsync(scope.cancellation.Token);
        scope.OnTokenResult(result);
    }

    private System.Threading.Tasks.Task ReportErrorCoreAsync(DorveTo.Core.Common.Domain.Storage.StorageType storageType, System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError> error) {
        // Errors for other storage types are ignored and never reach the error stream.
        if (storageType != DorveTo.Core.Common.Domain.Storage.StorageType.Dropbox) {
            return System.Threading.Tasks.Task.CompletedTask;
        }
        // Any error other than SyncAppNotInstalled is replaced by null here, which clears the
        // shown error after the snapshot is rebuilt.
        System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError> reportedError = null;
        if (error == DorveTo.Core.Common.Domain.Storage.DropboxConnectionError.SyncAppNotInstalled) {
            // The installer is started first; then the error is reported as InstallingSyncApp
            // instead of NotInstalled.
            StartSyncAppInstaller();
            reportedError = DorveTo.Core.Common.Domain.Storage.DropboxConnectionError.InstallingSyncApp;
        }
        _errors.OnNext(reportedError);
        return System.Threading.Tasks.Task.CompletedTask;
    }

    [PostSharp.Aspects.Internals.DebuggerAspectGeneratedCodeAttribute]
    private sealed class RefreshTokenBinding : PostSharp.Aspects.Internals.AsyncMethodBinding {
        /// <summary>
        /// Shared mutable static instance referenced by the aspect call in ConnectAsync.
        /// </summary>
        public static RefreshTokenBinding Instance = new RefreshTokenBinding();
        public override System.Threading.Tasks.Task InvokeAsync(ref object instance, PostSharp.Aspects.Arguments arguments, object aspectArgs) {
            // The cast relies on ConnectAsync packing exactly one DropboxConnection argument.
            PostSharp.Aspects.Internals.Arguments<DorveTo.Core.Common.Domain.Storage.DropboxConnection> typedArguments = (PostSharp.Aspects.Internals.Arguments<DorveTo.Core.Common.Domain.Storage.DropboxConnection>)arguments;
            return ((DropboxConnectionService)instance).ApplyConnectionAsync(typedArguments.Arg0);
        }
    }

    [PostSharp.Aspects.Internals.DebuggerAspectGeneratedCodeAttribute]
    private sealed class StorageChangeBinding : PostSharp.Aspects.Internals.AsyncMethodBinding {
        public static StorageChangeBinding Instance = new StorageChangeBinding();
        public override System.Threading.Tasks.Task InvokeAsync(ref object instance, PostSharp.Aspects.Arguments arguments, object aspectArgs) {
            PostSharp.Aspects.Internals.Arguments<DorveTo.Core.Common.Domain.Storage.StorageType, System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError>> typedArguments = (PostSharp.Aspects.Internals.Arguments<DorveTo.Core.Common.Domain.Storage.StorageType, System.Nullable<DorveTo.Core.Common.Domain.Storage.DropboxConnectionError>>)arguments;
            return ((DropboxConnectionService)instance).ReportErrorCoreAsync(typedArguments.Arg0, typedArguments.Arg1);
        }
    }

    [PostSharp.Aspects.Internals.DebuggerAspectGeneratedCodeAttribute]
    private sealed class ConnectBinding : PostSharp.Aspects.Internals.AsyncMethodBinding {
        public static ConnectBinding Instance = new ConnectBinding();
        public override System.Threading.Tasks.Task InvokeAsync(ref object instance, PostSharp.Aspects.Arguments arguments, object aspectArgs) {
            return ((DropboxConnectionService)instance).AuthorizeCoreAsync();
        }
    }

    /// <summary>
    /// Ties one token request to its cancellation source and subscription, so the subscription can
    /// be disposed once a result arrives.
    /// </summary>
    private sealed class SubscriptionScope {
        public System.Threading.CancellationTokenSource cancellation;
        public System.IDisposable subscription;
        public DropboxConnectionService owner;
        /// <summary>
        /// Any signal value cancels the request; the value itself is not inspected.
        /// </summary>
        internal void CancelOnSignal(DorveTo.Core.Common.Toolkit.Observable.ObservableBoolean signal) {
            cancellation.Cancel();
        }
        internal void OnTokenResult(System.ValueTuple<string, bool> result) {
            // Disposed first so later results from the same source are not handled again.
            subscription.Dispose();
            string token = result.Item1;
            // When the flag is false, nothing is set and no disconnect is published; only the
            // signal is still raised.
            if (result.Item2) {
                if (!string.IsNullOrEmpty(token)) {
                    owner._connectionStore.AddToken(token);
                } else {
                    owner._connected.OnNext(false);
                }
            }
            // Always signalled, whatever the result, so anything awaiting the signal is released.
            owner._signal.SignalAsync();
        }
    }
}
