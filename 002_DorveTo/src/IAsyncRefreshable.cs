/*
 * Refresh contract offering both a synchronous Refresh and an awaitable RefreshAsync.
 */
using System.Threading.Tasks;

internal interface IAsyncRefreshable
{
    void Refresh();

    Task RefreshAsync();
}
