using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Loads an authorization result by sending a header set and optional identity query to the service
/// client.
/// </summary>
sealed class ApiRequest : ICancellableLoader {
    #region Constructor

    public ApiRequest(CacheContext cacheContext, DiagnosticReportWriter reportWriter, string firstValue, string secondValue, string identityToken) {
        // Every argument except the identity token is required; the token may be null or empty.
        if (cacheContext == null) throw new ArgumentNullException(StringResolver.ResolveString(-1973387892));
        if (reportWriter == null) throw new ArgumentNullException(StringResolver.ResolveString(-1973387885));
        if (firstValue == null) throw new ArgumentNullException(StringResolver.ResolveString(-1973387866));
        if (secondValue == null) throw new ArgumentNullException(StringResolver.ResolveString(-1973387859));

        _cacheContext  = cacheContext;
        _reportWriter  = reportWriter;
        _firstValue    = firstValue;
        _secondValue   = secondValue;
        _identityToken = identityToken;
        _client = new mgc(cacheContext);

        // Writing the report happens during construction, so creating an instance has that side
        // effect.
        _reportWriter.WriteReport(cacheContext.blkp().btbp());
    }

    #endregion Constructor

    #region Public methods

    /// <summary>
    /// The passed token is never forwarded; the client call always gets an uncancellable default
    /// token.
    /// </summary>
    public Task<AuthResult2> LoadAsync(CancellationToken cancellationToken) {
        ApplyIdentity();
        return _client.bubf(BuildHeaders(), null, null, default(CancellationToken));
    }

    Dictionary<string, string> BuildHeaders() {
        var headers = new Dictionary<string, string>()
        {
            [StringResolver.ResolveString(-1973387856)] = StringResolver.ResolveString(-1973387967),
            [StringResolver.ResolveString(-1973318614)] = _firstValue,
            [StringResolver.ResolveString(-1973318607)] = _cacheContext.blky().OriginalString,
            [StringResolver.ResolveString(-1973387930)] = _secondValue
        };

        return headers;
    }

    /// <summary>
    /// A non-empty identity token wins; the report writer's identifier is used only when the token
    /// is null or empty, and neither means no identity is applied.
    /// </summary>
    void ApplyIdentity() {
        if (! string.IsNullOrEmpty(_identityToken)) {
            var identity = UserIdentity.agtw(_identityToken);
            _client.bubj(StringResolver.ResolveString(-1973305416), QueryStringParser.bdaa(identity.UserId, identity.TenantId));
            return;
        }

        if (!string.IsNullOrEmpty(_reportWriter.GetIdentifier())) {
            _client.bubj(StringResolver.ResolveString(-1973305416), QueryStringParser.bdab(_reportWriter.GetIdentifier()));
        }
    }

    #endregion Public methods

    #region Fields

    readonly CacheContext           _cacheContext;
    readonly DiagnosticReportWriter _reportWriter;
    readonly string _firstValue;
    readonly string _secondValue;
    readonly mgc _client;
    readonly string _identityToken;
    #endregion // Fields
}
