using System.Collections.Generic;

/// <summary>
/// Plain stand-in for the scene's grid-terrain line renderer (an OpenGL renderer). The real one,
/// ImportViewModel, stays out of the build until its polygon batch (LineBatch) compiles; until
/// then this keeps the followed shapes, drops them on a reset as the real one does, and draws
/// nothing, so the scene can be wired.
/// </summary>
internal sealed class GridTerrainRenderer : IEventSubscriber2
{
    private readonly HashSet<GwmArgs> shapes = new HashSet<GwmArgs>();

    public void Subscribe(GwmArgs streamInfo) => shapes.Add(streamInfo);

    public void Unsubscribe(GwmArgs streamInfo) => shapes.Remove(streamInfo);

    public void RaiseFirstEvent()
    {
    }

    public void RaiseSecondEvent() => shapes.Clear();

    public void RaiseThirdEvent()
    {
    }
}
