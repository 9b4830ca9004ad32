/// <summary>
/// Single parameterless, synchronous Reset method with no result.
/// </summary>
internal interface IResettable4 {
    void Reset();
}
