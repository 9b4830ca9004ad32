/*
 * Produces a string asynchronously from the RenderSession passed in.
 */
using System.Threading.Tasks;

internal interface IAsyncStringResolver
{
    Task<string> ResolveAsync(RenderSession session);
}
