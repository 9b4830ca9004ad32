/*
 * Each export method opens a session from the connection's session id and cancellation token,
 * fetches a context from the injected ServiceClient under a scope, and copies request fields onto
 * it. The IRL, KVC and IBB exports then hand that context to a loader that returns an ApiResponse.
 * ExportToUri instead awaits an intent, then builds a PageSource and returns a URI from it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal sealed class ClientRequestHandler : SessionFactoryBase, IExportPipeline
{
    private readonly ServiceClient _client;

    public ClientRequestHandler(ClientOptions options, ServiceClient client)
        : base(options)
    {
        // The static initializer runs on every construction, before the client is stored.
        ServiceClient.EnsureInitialized();
        _client = client;
    }

    public async Task<Uri> ExportToUri(ConnectionInfo connection, ReportRequest unit, CancellationToken cancel)
    {
        var session = CreateRequest(connection.GetSessionId(), cancel);
        var result = await _client.GetContextAsync(connection, session, _client.GetDefaultScope()).ConfigureAwait(false);

        result.Account = unit.Account;
        result.SetIdentity(unit.GetTitle());
        result.SetUserPrincipal(unit.GetHeader());
        // The token URI is set only when the name has non-whitespace text; a relative or malformed
        // name makes the Uri constructor throw.
        if (!string.IsNullOrWhiteSpace(unit.GetName()))
        {
            result.SetBasicTokenUri(new Uri(unit.GetName()));
        }
        await result.CreateIntent().ApiIntendedAsync().ConfigureAwait(false);

        var resultset = new PageSource(result, unit.ToDocument());
        // Only a null subtitle falls back to the minimum result; an empty subtitle still goes
        // through AddUri.
        if (unit.GetSubtitle() != null)
        {
            return resultset.AddUri(unit.GetSubtitle());
        }
        return resultset.GetMinumumResult();
    }

    public async Task<ApiResponse> ExportWithIrl(ConnectionInfo connection, ProjectOptions2 request, CancellationToken cancel)
    {
        var session = CreateRequest(connection.GetSessionId(), cancel);
        var intent = await _client.GetContextAsync(connection, session, _client.GetDefaultScope()).ConfigureAwait(false);
        intent.SetEnabled(request.IsEnabled());
        return await new SessionRequest(Context(), intent, request).LoadAsync(cancel).ConfigureAwait(false);
    }

    public async Task<ApiResponse> ExportWithKvc(ConnectionInfo connection, ResourceRequest request, CancellationToken cancel)
    {
        var session = CreateRequest(connection.GetSessionId(), cancel);
        // Only this export fetches its context under the resource scope.
        var intent = await _client.GetContextAsync(connection, session, _client.GetResourceScope()).ConfigureAwait(false);
        intent.SetEnabled(request.IsEnabled());
        return await new ResourceResponseFetcher(Context(), intent, request).LoadAsync(cancel).ConfigureAwait(false);
    }

    public async Task<ApiResponse> ExportWithIbb(ConnectionInfo connection, BatchRequest request, CancellationToken cancel)
    {
        var session = CreateRequest(connection.GetSessionId(), cancel);
        var intent = await _client.GetContextAsync(connection, session, _client.GetDefaultScope()).ConfigureAwait(false);
        intent.SetEnabled(request.IsEnabled());
        // The context is fetched under the default scope, then its scope is overwritten with the
        // batch request's own.
        intent.SetScope(request.GetScope());
        return await new BatchResponseFetcher(Context(), intent, request).LoadAsync(cancel).ConfigureAwait(false);
    }
}
