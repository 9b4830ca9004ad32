/*
 * Loads an AuthResult2 asynchronously and accepts a CancellationToken supplied by the caller.
 */
using System.Threading;
using System.Threading.Tasks;

internal interface ICancellableLoader
{
    Task<AuthResult2> LoadAsync(CancellationToken cancellationToken);
}
