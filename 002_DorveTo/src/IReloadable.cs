/// <summary>
/// Single parameterless, synchronous Reload method with no result.
/// </summary>
internal interface IReloadable {
    void Reload();
}
