/// <summary>
/// Contract with a single parameterless Activate call and no result.
/// </summary>
internal interface IActivatable
{
    void Activate();
}
