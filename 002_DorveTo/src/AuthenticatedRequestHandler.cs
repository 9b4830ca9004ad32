using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;

internal sealed class AuthenticatedRequestHandler : CacheLoaderBase
{
    private readonly NotifierBase _notifier;

    public AuthenticatedRequestHandler(ClientOptions options, CacheContext context, NotifierBase notifier) : base(options, context, notifier)
    {
        _notifier = notifier;
    }

    /// <summary>
    /// Polls the token endpoint until the expiry taken from the report passes, returning the first
    /// successful result.
    /// </summary>
    private async Task<AuthResult2> AcquireTokenAsync(ErrorReport report, CancellationToken cancellationToken)
    {
        TimeSpan remaining = report.OccurredAt() - DateTimeOffset.UtcNow;
        while (remaining.TotalSeconds > 0d)
        {
            // Cancellation is checked before each attempt as well as during the wait.
            if (cancellationToken.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }
            try
            {
                AuthResult2 result = await PostTokenRequestAsync(GetOptions().GetAuthority().GetTokenEndpoint(), BuildTokenRequestParameters(report), cancellationToken).ConfigureAwait(false);
                // Cached items are invalidated only after a token is actually returned.
                ItemBase.Invalidate();
                return result;
            }
            catch (MsalServiceException ex)
            {
                // Only one service error code means keep polling; any other service error is
                // rethrown at once.
                if (!ex.ErrorCode.Equals(StringResolver.ResolveString(-1973391104), StringComparison.OrdinalIgnoreCase))
                {
                    throw;
                }
                // The wait between attempts is the report's interval in seconds, and it can also
                // end early through cancellation.
                await Task.Delay(TimeSpan.FromSeconds(report.ElapsedTicks()), cancellationToken).ConfigureAwait(false);
                remaining = report.OccurredAt() - DateTimeOffset.UtcNow;
            }
        }
        // Reached once the remaining time is zero or less, including when it has already run out
        // before the first attempt.
        throw new MsalClientException(StringResolver.ResolveString(-1973391068), StringResolver.ResolveString(-1973391053));
    }

    private Dictionary<string, string> BuildTokenRequestParameters(ErrorReport report)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>
        {
            [StringResolver.ResolveString(-1973387856)] = StringResolver.ResolveString(-1973390604)
        };
        parameters[StringResolver.ResolveString(-1973390604)] = report.TargetName();
        return parameters;
    }

    /// <summary>
    /// Returns no header, so token requests go out without an authorization header.
    /// </summary>
    protected override KeyValuePair<string, string>? GetAuthorizationHeader(IDictionary<string, string> headers)
    {
        return null;
    }
}
