/// <summary>
/// Single parameterless, synchronous Refresh method with no result.
/// </summary>
internal interface IRefreshable5 {
    void Refresh();
}
