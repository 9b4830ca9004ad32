/// <summary>
/// A renderer piece that sets up its GPU state again (shader program, buffers) when the scene's
/// context is reloaded; ReloadCoordinator calls it with the others.
/// </summary>
internal interface ImportRequestModel
{
    void Reset();
}
