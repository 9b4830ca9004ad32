/// <summary>
/// Initialize and Shutdown calls named for the start and end of the object's use.
/// </summary>
internal interface IRenderLifecycle2
{
    void Initialize();
    void Shutdown();
}
