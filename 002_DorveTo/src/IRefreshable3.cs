/// <summary>
/// Declares a parameterless Refresh with no result.
/// </summary>
internal interface IRefreshable3
{
    void Refresh();
}
