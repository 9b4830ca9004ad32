/// <summary>
/// Contract with a single parameterless Reset method.
/// </summary>
internal interface IResettable3
{
    void Reset();
}
