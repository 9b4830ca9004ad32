/*
 * Contract that gives a URI and a cancellable async result pairing an AuthResult with a string.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal interface IRemoteSource
{
    Task<Tuple<AuthResult, string>> GetResultAsync(CancellationToken cancellationToken);
    Uri GetUri();
}
