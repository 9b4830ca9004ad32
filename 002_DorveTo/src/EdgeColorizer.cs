using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Restyles the objects drawn on the map: point markers, boundary lines, profile frames, items and
/// text labels.
/// </summary>
internal interface EdgeColorizer
{
    void SetMarkerPosition(IPlottedItem item, Vector32 position);

    void SetMarkerColor(IPlottedItem item, Color color);

    void SetMarkerColorValue(IPlottedItem item, ColorValue color);

    void SetMarkerSize(IPlottedItem item, PointSymbolSize size);

    void SetMarkerVisible(IPlottedItem item, bool visible);

    void SetBoundaryPoints(IActiveSelectionView view, ItemList points);

    void SetBoundaryColor(IActiveSelectionView view, Color color);

    void SetBoundaryThickness(IActiveSelectionView view, LineThickness thickness);

    void SetBoundaryVisible(IActiveSelectionView view, bool visible);

    void SetFrames(IVisibleElement element, ReadOnlyFrameList frames);

    void SetFramesVisible(IVisibleElement element, bool visible);

    void SetFramesColor(IVisibleElement element, Color color);

    void SetItemVisible(IVisibleColorItem item, bool visible);

    void SetLabelText(ChildItem item, string text);

    void SetLabelPosition(ChildItem item, Vector32 position);

    void SetLabelVisible(ChildItem item, bool visible);

    void SetLabelColor(ChildItem item, Color color);

    void SetLabelSize(ChildItem item, TextSize size);
}
