/*
 * Contract that exchanges a request URI for an AuthResult and resolves URIs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal interface IEndpointClient
{
    Task<AuthResult> ExchangeAsync(Uri requestUri, Uri redirectUri, RenderSession session, CancellationToken cancellationToken);
    Uri ResolveUri(Uri uri);
}
