/// <summary>
/// Pauses and resumes the graphics when another process asks (IpcMessageHandler's pause and resume
/// requests).
/// </summary>
internal sealed class PauseController : IPausable
{
    private readonly IGraphicsController graphics;

    public PauseController(IGraphicsController graphics)
    {
        this.graphics = graphics;
    }

    void IPausable.Pause() => graphics.Suspend();

    void IPausable.Resume() => graphics.Resume();
}
