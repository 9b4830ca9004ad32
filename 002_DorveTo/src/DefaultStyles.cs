using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// The drawing styles that new items take when no style of their own is given.
/// </summary>
internal interface DefaultStyles
{
    PointSymbolShape PointSymbolShape { get; }

    PointSymbolSize PointSymbolSize { get; }

    Color PointSymbolColor { get; }

    Color LineColor { get; }

    Color PolyLineColor { get; }

    LineThickness PolyLineThickness { get; }

    Color TinLineColor { get; }

    LineThickness TinLineThickness { get; }

    bool ShowSurfaceTin { get; }

    bool ShowSurfaceContours { get; }

    Color ContourLineColor { get; }

    double ContourInterval { get; }

    Color MeasureLineColor { get; }

    TextSize MeasureTextSize { get; }
}
