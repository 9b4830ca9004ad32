/// <summary>
/// Contract with a single parameterless Initialize method.
/// </summary>
internal interface ILifecycle
{
    void Initialize();
}
