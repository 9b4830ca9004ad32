/// <summary>
/// Contract with a single parameterless Flush method.
/// </summary>
internal interface IFlushable
{
    void Flush();
}
