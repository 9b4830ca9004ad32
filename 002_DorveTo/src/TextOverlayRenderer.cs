using System.Collections.Generic;

/// <summary>
/// Plain stand-in for the scene's text overlay renderer (an OpenGL renderer this repository
/// lacks): it keeps the set of overlays and draws nothing.
/// </summary>
internal sealed class TextOverlayRenderer : EtdHandlerType
{
    private readonly HashSet<IShapeProperties> overlays = new HashSet<IShapeProperties>();

    public void AddOverlay(IShapeProperties overlay) => overlays.Add(overlay);

    public void RemoveOverlay(IShapeProperties overlay) => overlays.Remove(overlay);

    public void ClearOverlays() => overlays.Clear();

    public void RefreshOverlays()
    {
    }

    public void Reset() => overlays.Clear();
}
