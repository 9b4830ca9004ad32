/*
 * Both handlers open a session from the connection's session id, load a cache context with the
 * default scope, copy the request's locked flag onto that cache and send a report built from
 * Context() and the cache. The layer handler also makes sure the connection has at least one name
 * before loading, and records the name count in the session's state store.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Sends account and layer reports with a loaded cache context.
/// </summary>
internal sealed class ReportHandler : SessionFactoryBase, ILayerSource
{
    private readonly IContextService contextService;

    public ReportHandler(ClientOptions options, IContextService contextService) : base(options)
    {
        this.contextService = contextService;
    }

    public async Task<ApiResponse> HandleAsync(ConnectionInfo connection, AccountRecord account, CancellationToken cancellation)
    {
        RenderSession session = CreateRequest(connection.GetSessionId(), cancellation);
        CacheContext cache = await contextService.LoadContextAsync(connection, session, contextService.GetDefaultScope()).ConfigureAwait(false);
        cache.SetLocked(account.IsLocked());
        return await new AccountReport(Context(), cache, account, null, null).SendAsync(cancellation).ConfigureAwait(false);
    }

    public async Task<ApiResponse> HandleAsync(ConnectionInfo connection, LayerRequest request, CancellationToken cancellation)
    {
        RenderSession session = CreateRequest(connection.GetSessionId(), cancellation);
        // A null or empty name set is replaced before LoadContextAsync with a single entry made of
        // the account name plus a resolved suffix, and a marker is added to the state store, so
        // the loaded context sees a named connection.
        if (connection.GetNames() == null || !connection.GetNames().Any())
        {
            connection.SetNames(new SortedSet<string>
            {
                contextService.GetAccount().GetName() + StringResolver.ResolveString(-1973309023)
            });
            session.GetStateStore().Add(StringResolver.ResolveString(-1973309007));
        }
        CacheContext cache = await contextService.LoadContextAsync(connection, session, contextService.GetDefaultScope()).ConfigureAwait(false);
        // The count is taken after loading, so it is 1 when the default name was just applied.
        session.GetStateStore().Add(ExceptionFormatter.Format(connection.GetNames().Count()));
        cache.SetLocked(request.IsLocked());
        return await new LayerReport(Context(), cache, request).SendAsync(CancellationToken.None).ConfigureAwait(false);
    }
}
