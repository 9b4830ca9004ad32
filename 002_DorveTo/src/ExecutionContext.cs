/// <summary>
/// The scene's execution context: the one lock under which the scene's pieces are made,
/// registered and changed, so that the render thread never sees a half-done change.
/// </summary>
internal interface ExecutionContext
{
    object GetSyncRoot();
}
