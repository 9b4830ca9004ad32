/// <summary>
/// Read-only surface display settings: a Tin surface with line color and thickness, toggles for Tin
/// and contours, and the contour interval and color.
/// </summary>
internal interface IMarkerStyle : IVisibleItem, IPropertyProvider, IStyleOverride {
    Surface2 Tin { get; }
    DorveTo.Core.Common.Toolkit.Color.Color TinLineColor { get; }
    DorveTo.Core.Common.Domain.Drawing.LineThickness TinLineThickness { get; }
    bool ShowSurfaceTin { get; }
    bool ShowSurfaceContours { get; }
    double ContourInterval { get; }
    DorveTo.Core.Common.Toolkit.Color.Color ContourLineColor { get; }
}
