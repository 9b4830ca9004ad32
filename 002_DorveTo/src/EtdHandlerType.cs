/// <summary>
/// Adds and removes IShapeProperties overlays, clears or refreshes them all, and offers Reset.
/// </summary>
internal interface EtdHandlerType
{
    void AddOverlay(
        IShapeProperties overlay);
    void RemoveOverlay(
        IShapeProperties overlay);
    void ClearOverlays();
    void RefreshOverlays();
    void Reset();
}
