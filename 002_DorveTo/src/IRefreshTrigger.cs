/// <summary>
/// Single parameterless, synchronous Trigger method with no result.
/// </summary>
internal interface IRefreshTrigger {
    void Trigger();
}
