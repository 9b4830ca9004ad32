/*
 * Asynchronously fetches a Uri for a path, with attempts, a check callback and cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal interface IUriFetcher
{
    Task<Uri> FetchUriAsync(int attempts, string path, Func<Uri, UriResult> check, CancellationToken cancellationToken);
}
