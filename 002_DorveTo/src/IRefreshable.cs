/// <summary>
/// Asks the implementer to refresh, with no arguments or result.
/// </summary>
interface IRefreshable {
    void Refresh();
}
