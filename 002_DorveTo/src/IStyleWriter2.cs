/// <summary>
/// Sets display properties on drawing items, with overloads per item kind: visible items, polygon
/// shapes, renderables, color items, colored items, text shapes and dimensions.
/// </summary>
internal interface IStyleWriter2 {
    /// <summary>
    /// The visible-item setters cover position, color, symbol size, color value, symbol visibility,
    /// visibility, lock and selection.
    /// </summary>
    void SetPosition(IVisibleItem3 item, Vector32 position);
    void SetColor(IVisibleItem3 item, DorveTo.Core.Common.Toolkit.Color.Color color);
    void SetSymbolSize(IVisibleItem3 item, DorveTo.Core.Common.Domain.Drawing.PointSymbolSize size);
    void SetColorValue(IVisibleItem3 item, ColorValue value);
    void SetSymbolVisible(IVisibleItem3 item, bool value);
    void SetVisible(IVisibleItem3 item, bool value);
    void SetLocked(IVisibleItem3 item, bool value);
    void SetSelected(IVisibleItem3 item, bool value);
    /// <summary>
    /// Polygon shapes take a whole point list, one point by index, or an appended point, plus line
    /// color, line thickness and the closed flag.
    /// </summary>
    void SetPoints(IPolygonShape shape, ItemList points);
    void SetPoint(IPolygonShape shape, int index, Vector32 point);
    void AddPoint(IPolygonShape shape, Vector32 point);
    void SetLineColor(IPolygonShape shape, DorveTo.Core.Common.Toolkit.Color.Color color);
    void SetLineThickness(IPolygonShape shape, DorveTo.Core.Common.Domain.Drawing.LineThickness thickness);
    void SetClosed(IPolygonShape shape, bool value);
    void SetVisible(IPolygonShape shape, bool value);
    /// <summary>
    /// SetVisible, SetLocked and SetSelected are overloaded, so the argument's static type decides
    /// which overload runs.
    /// </summary>
    void SetVisible(IRenderable item, bool value);
    void SetVisible(IColorItem item, bool value);
    void SetLocked(IPolygonShape shape, bool value);
    void SetLocked(IRenderable item, bool value);
    void SetSelected(IPolygonShape shape, bool value);
    void SetSelected(ITextShape shape, bool value);
    void SetSelected(IColoredItem item, bool value);
    void SetFrames(IRenderable item, ReadOnlyFrameList frames);
    void SetFilled(IRenderable item, bool value);
    void SetFillColor(IRenderable item, DorveTo.Core.Common.Toolkit.Color.Color color);
    void SetHighlighted(IColorItem item, bool value);
    void SetColored(IColoredItem item, bool value);
    void SetText(ITextShape shape, string text);
    void SetTextPosition(ITextShape shape, Vector32 position);
    void SetBold(ITextShape shape, bool value);
    void SetTextColor(ITextShape shape, DorveTo.Core.Common.Toolkit.Color.Color color);
    void SetTextSize(ITextShape shape, DorveTo.Core.Common.Domain.Drawing.TextSize size);
    /// <summary>
    /// A dimension is set from start and end Point2D values, not from 3D vectors.
    /// </summary>
    void SetDimension(Dimension dimension, Point2D start, Point2D end);
}
