/*
 * Builds a token request that uses a refresh token. Create hands the scopes to the inherited btus
 * and then stores the refresh token. ExecuteAsync passes the btur() result and the stored
 * parameters to asmb().HandleAsync.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public sealed class RefreshTokenRequestBuilder : icn<RefreshTokenRequestBuilder>
{
    /// <summary>
    /// One parameter object per builder, filled by the With methods and read when the request runs.
    /// </summary>
    private readonly RefreshTokenParameters parameters = new RefreshTokenParameters();

    internal RefreshTokenRequestBuilder(ILayerSource source) : base(source)
    {
    }

    private RefreshTokenParameters GetParameters()
    {
        return parameters;
    }

    internal override RequestKind GetRequestKind()
    {
        return RequestKind.RefreshToken;
    }

    internal static RefreshTokenRequestBuilder Create(ILayerSource source, IEnumerable<string> scopes, string refreshToken)
    {
        return new RefreshTokenRequestBuilder(source).btus(scopes).WithScope(refreshToken);
    }

    /// <summary>
    /// Stores the value as the refresh token; Create relies on this.
    /// </summary>
    internal RefreshTokenRequestBuilder WithScope(string value)
    {
        GetParameters().SetRefreshToken(value);
        return this;
    }

    internal override Task<ApiResponse> ExecuteAsync(CancellationToken cancellationToken)
    {
        return asmb().HandleAsync(btur(), GetParameters(), cancellationToken);
    }

    internal override ClientConstants.ApiIds GetApiId()
    {
        return ClientConstants.ApiIds.AcquireTokenByRefreshToken;
    }

    public RefreshTokenRequestBuilder WithForceRefresh(bool forceRefresh)
    {
        // Status is set to ForceRefresh whether the flag is true or false.
        btur().SetStatus(ErrorKind.ForceRefresh);
        GetParameters().SetForceRefresh(forceRefresh);
        return this;
    }
}
