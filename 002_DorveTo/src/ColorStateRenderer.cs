using System.Collections.Generic;

/// <summary>
/// Plain stand-in for the scene's renderer of coloured items (an OpenGL renderer this repository
/// lacks): it keeps the attached items and whether it runs, and draws nothing.
/// </summary>
internal sealed class ColorStateRenderer : IWorkQueue
{
    private readonly HashSet<ColorStateNotifier> items = new HashSet<ColorStateNotifier>();
    private bool running;

    public void Attach(ColorStateNotifier notifier) => items.Add(notifier);

    public void Detach(ColorStateNotifier notifier) => items.Remove(notifier);

    public void Start() => running = true;

    public void Stop() => running = false;

    public void Clear() => items.Clear();
}
