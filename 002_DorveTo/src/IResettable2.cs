/// <summary>
/// Returns the implementing object to its reset state with one call.
/// </summary>
internal interface IResettable2
{
    void Reset();
}
