/// <summary>
/// Single Refresh method with no arguments and no result.
/// </summary>
internal interface IRefreshable2
{
    void Refresh();
}
