/*
 * Turns a redirect into an AuthResult. The injected IUriResolver produces the final URI, which
 * must have a query string and match the expected URI's authority and path before
 * AuthResult.ParseUri reads it. Each step is logged to the session's state store. Cancellation
 * becomes a UserCancel result, and any other exception raised inside the try is logged and
 * rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;

internal sealed class AuthorizationCodeClient : IEndpointClient
{
    private readonly IUriResolver _uriResolver;

    public AuthorizationCodeClient(IUriResolver uriResolver)
    {
        _uriResolver = uriResolver;
    }

    public async Task<AuthResult> ExchangeAsync(Uri redirectUri, Uri expectedUri,
        RenderSession context, CancellationToken cancellationToken)
    {
        context.GetStateStore().Info(StringResolver.ResolveString(-1973357489));

        try
        {
            context.GetStateStore().InfoDetail(ExceptionFormatter.Format(redirectUri, expectedUri),
                StringResolver.ResolveString(-1973357563));

            // The resolver gets both URIs and the caller's token, so cancelling the token lands in
            // the OperationCanceledException handler below.
            var url = await _uriResolver.ResolveUriAsync(redirectUri, expectedUri, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);

            // A null result or a blank query is rejected. The general catch below logs this
            // exception before rethrowing it.
            if (url == null || string.IsNullOrWhiteSpace(url.Query))
            {
                throw new MsalClientException(StringResolver.ResolveString(-1973357520),
                    StringResolver.ResolveString(-1973357096));
            }

            // The authority is compared ignoring case, but the path uses string.Equals, which is
            // ordinal. "/Callback" and "/callback" therefore do not match.
            if (url.Authority.Equals(expectedUri.Authority, StringComparison.OrdinalIgnoreCase)
                && url.AbsolutePath.Equals(expectedUri.AbsolutePath))
            {
                context.GetStateStore().Info(StringResolver.ResolveString(-1973357137));

                // OriginalString keeps the URI as the resolver returned it, query included, for
                // parsing.
                return AuthResult.ParseUri(url.OriginalString);
            }

            throw new MsalClientException(StringResolver.ResolveString(-1973357197),
                MessageFormatter2.FormatPair(url.AbsolutePath, expectedUri.AbsolutePath));
        }
        catch (OperationCanceledException)
        {
            // Cancellation is not treated as an error: it returns a UserCancel result instead of
            // propagating.
            context.GetStateStore().Info(StringResolver.ResolveString(-1973357281));

            return AuthResult.Create(ResultCode2.UserCancel);
        }
        catch (Exception e)
        {
            context.GetStateStore().Error(StringResolver.ResolveString(-1973356841) + Environment.NewLine + ExceptionFormatter.Format(e));
            // A bare throw keeps the original stack trace after logging.
            throw;
        }
    }

    public Uri ResolveUri(Uri redirectUri)
    {
        // No resolution happens here. Once validation returns, the same URI comes back unchanged.
        RedirectUriValidator.ValidateRedirectUri(redirectUri, false);
        return redirectUri;
    }
}
