/*
 * Fluent builder for the AcquireTokenForClient request. Create sets the scopes. The With methods
 * record each flag both in the connection info status and on a private ResourceRequest.
 * RunCoreAsync then hands the pipeline context's ExportWithKvc the connection info, that request
 * and the cancellation token. The request kind and API id both name AcquireTokenForClient.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public sealed class TokenRequestBuilder : CommandHandlerBase<TokenRequestBuilder>
{
    private readonly ResourceRequest _request = new ResourceRequest();

    internal TokenRequestBuilder(IExportPipeline pipeline) : base(pipeline)
    {
    }

    private ResourceRequest GetRequest()
    {
        return _request;
    }

    internal override RequestKind GetRequestKind()
    {
        return RequestKind.AcquireTokenForClient;
    }

    internal static TokenRequestBuilder Create(IExportPipeline pipeline, IEnumerable<string> scopes)
    {
        var builder = new TokenRequestBuilder(pipeline);
        return builder.WithScopes(scopes);
    }

    public TokenRequestBuilder WithForceRefresh(bool forceRefresh)
    {
        // Written in both places so the connection status and the request agree; WithSkipCache
        // follows the same pattern.
        GetConnectionInfo().SetStatus(ErrorKind.ForceRefresh, forceRefresh);
        GetRequest().SetForceRefresh(forceRefresh);
        return this;
    }

    public TokenRequestBuilder WithSkipCache(bool skipCache)
    {
        GetConnectionInfo().SetStatus(ErrorKind.SkipCache, skipCache);
        GetRequest().SetSkipCache(skipCache);
        return this;
    }

    internal override Task<ApiResponse> RunCoreAsync(CancellationToken cancellationToken)
    {
        // Flags set after this call starts are not guaranteed to be seen, so configure the builder
        // first.
        var pipeline = GetContext();
        var connectionInfo = GetConnectionInfo();
        return pipeline.ExportWithKvc(connectionInfo, GetRequest(), cancellationToken);
    }

    internal override ClientConstants.ApiIds GetApiId()
    {
        return ClientConstants.ApiIds.AcquireTokenForClient;
    }
}
