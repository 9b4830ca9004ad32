/*
 * Builds an on-behalf-of token request and runs it through the export pipeline. Create applies the
 * scopes and key. Each With method then records its setting twice, as a status on the connection
 * and as a field on the shared BatchRequest. RunCoreAsync hands the connection and that request to
 * the context.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public sealed class TokenRequestBuilder2 : CommandHandlerBase<TokenRequestBuilder2>
{
    /// <summary>
    /// One request object per builder, filled by the With methods before RunCoreAsync sends it.
    /// </summary>
    private readonly BatchRequest request = new BatchRequest();

    internal TokenRequestBuilder2(IExportPipeline pipeline) : base(pipeline)
    {
    }

    private BatchRequest GetRequest() => request;

    internal override RequestKind GetRequestKind() => RequestKind.OnBehalfOf;

    internal static TokenRequestBuilder2 Create(IExportPipeline pipeline, IEnumerable<string> scopes, LabelledKey key) =>
        new TokenRequestBuilder2(pipeline).WithScopes(scopes).WithKey(key);

    /// <summary>
    /// Private, so a key can only be set through Create.
    /// </summary>
    private TokenRequestBuilder2 WithKey(LabelledKey key)
    {
        GetConnection().SetStatus(ErrorKind.Key);
        GetRequest().SetKey(key);
        return this;
    }

    public TokenRequestBuilder2 WithForceRefresh(bool forceRefresh)
    {
        GetConnection().SetStatus(ErrorKind.ForceRefresh, forceRefresh);
        GetRequest().SetForceRefresh(forceRefresh);
        return this;
    }

    public TokenRequestBuilder2 WithSkipCache(bool skipCache)
    {
        GetConnection().SetStatus(ErrorKind.SkipCache, skipCache);
        GetRequest().SetSkipCache(skipCache);
        return this;
    }

    /// <summary>
    /// Sends whatever was set on the request up to this call.
    /// </summary>
    internal override Task<ApiResponse> RunCoreAsync(CancellationToken cancellationToken) =>
        GetContext().ExportWithIbb(GetConnection(), GetRequest(), cancellationToken);

    internal override ClientConstants.ApiIds GetApiId() => ClientConstants.ApiIds.AcquireTokenOnBehalfOf;
}
