/*
 * Resolves a relative URI against a base URI asynchronously, with cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public interface IUriResolver
{
    Task<Uri> ResolveUriAsync(Uri baseUri, Uri relativeUri, CancellationToken cancellationToken);
}
