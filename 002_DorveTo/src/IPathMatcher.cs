/*
 * Matches a pattern against paths, synchronously or asynchronously; the async overload is hidden
 * from IntelliSense.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

public interface IPathMatcher
{
    RefreshTokenRequestBuilder FindMatch(IEnumerable<string> paths, string pattern);

    [EditorBrowsable(EditorBrowsableState.Never)]
    Task<ApiResponse> FindMatchAsync(IEnumerable<string> paths, string pattern);
}
