using System.Collections.Generic;

/// <summary>
/// Plain stand-in for the scene's marker renderer (an OpenGL renderer this repository lacks): it
/// keeps the attached markers and whether it runs, and draws nothing, so the scene can be wired.
/// </summary>
internal sealed class MarkerRenderer : IControlBindings
{
    private readonly HashSet<MarkerViewModel> markers = new HashSet<MarkerViewModel>();
    private bool running;

    public void Attach(MarkerViewModel marker) => markers.Add(marker);

    public void Detach(MarkerViewModel marker) => markers.Remove(marker);

    public void Start() => running = true;

    public void Stop() => running = false;

    public void Reset() => markers.Clear();
}
