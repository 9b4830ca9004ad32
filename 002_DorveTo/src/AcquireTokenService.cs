using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;

/// <summary>
/// Retrieves an authentication token through the record client and checks the result.
/// </summary>
internal sealed class AcquireTokenService : ICancellableLoader
{
    private readonly IRecordClient _broker;

    private readonly DiagnosticReportWriter _reportWriter;

    private readonly string _loginHint;

    private readonly CacheContext _context;

    private readonly ClientOptions _options;

    private readonly ILogger2 _logger;

    public AcquireTokenService(
        CacheContext context,
        DiagnosticReportWriter reportWriter,
        IRecordClient broker,
        string loginHint)
    {
        _context = context;
        _reportWriter = reportWriter;
        _options = context.GetSession().GetConnection();
        _broker = broker;
        _loginHint = loginHint;
        _logger = _context.GetSession().GetStateStore();
    }

    internal IRecordClient GetBroker()
    {
        return _broker;
    }

    /// <summary>
    /// Returns null without contacting the broker when there is no account and no login hint.
    /// </summary>
    public async Task<AuthResult2> LoadAsync(CancellationToken cancellationToken)
    {
        if (GetBroker().IsConnected())
        {
            _logger.Info(StringResolver.ResolveString(-1973321543));
        }
        else
        {
            if (string.IsNullOrEmpty(_loginHint))
            {
                _logger.Info(StringResolver.ResolveString(-1973321726));
                return null;
            }

            _logger.Info(StringResolver.ResolveString(-1973321231));
            GetBroker().LogMessage(_loginHint);
        }

        // The result is validated before it is returned, so a null return happens only in the
        // no-hint case above.
        var result = await GetBroker().SendReportAsync(_context, _reportWriter).ConfigureAwait(false);

        ValidateResult(result);

        return result;
    }

    internal void ValidateResult(AuthResult2 result)
    {
        _logger.Info(StringResolver.ResolveString(-1973321348));

        // A non-empty access token counts as success even if an exception is also set on the
        // result.
        if (!string.IsNullOrEmpty(result.AccessToken))
        {
            _logger.Info(StringResolver.ResolveString(-1973321420));
            return;
        }

        // Broker failures become a service exception that carries the broker's error code,
        // description, status and correlation id.
        if (result.Exception != null)
        {
            _logger.Info(ExceptionFormatter.Format(result.Exception));
            throw ErrorFactory.CreateServiceException(
                result.Exception,
                StringResolver.ResolveString(-1973320982) + result.ErrorCode,
                string.IsNullOrEmpty(result.ErrorDescription)
                    ? StringResolver.ResolveString(-1973321067)
                    : result.ErrorDescription,
                result.StatusCode,
                result.GetCorrelationId());
        }

        _logger.Info(StringResolver.ResolveString(-1973321048));
        // Reached when there is neither a token nor an exception, so an empty result is still
        // reported as a failure.
        throw new MsalServiceException(
            StringResolver.ResolveString(-1973321114),
            StringResolver.ResolveString(-1973321213),
            null);
    }

    /// <summary>
    /// Only addresses with the expected prefix (case ignored) are parsed; others return false
    /// without building a Uri.
    /// </summary>
    public static bool TryExtractAuthCode(string url, out string code)
    {
        if (!url.StartsWith(StringResolver.ResolveString(-1973320809), StringComparison.OrdinalIgnoreCase))
        {
            code = null;
            return false;
        }

        code = GetCodeFromQuery(url);

        return code != null;
    }

    private static string GetCodeFromQuery(string url)
    {
        var uri = new Uri(url);
        var query = uri.Query;

        // The leading query separator is removed before the parameters are split on '&'.
        if (query.StartsWith(StringResolver.ResolveString(-1973320793), StringComparison.OrdinalIgnoreCase))
        {
            query = query.Substring(1);
        }

        Dictionary<string, string> parameters = QueryStringParser.Parse(query, '&', true, true, null);

        if (!parameters.ContainsKey(StringResolver.ResolveString(-1973320785)))
        {
            return null;
        }

        return parameters[StringResolver.ResolveString(-1973320785)];
    }
}
