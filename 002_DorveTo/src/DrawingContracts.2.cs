/*
 * Declares the drawing contracts: an item that exposes its geometry, a writer that emits points,
 * lines, circles, polylines and text with layer, color index and line-type parameters, a factory
 * that builds visual elements from geometry plus color, thickness and visibility, a style writer
 * with one setter per property of each element kind, and an abstract visitor. None of these
 * contracts holds shared state: every setter takes the element it changes as its first argument,
 * and every factory method returns a new element typed by the interface it creates.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Adds only geometry access to IFlagProvider2, so anything typed this way can be asked for its
/// position as a single Vector32.
/// </summary>
internal interface IPlottedItem : IFlagProvider2
{
    Vector32 GetGeometry();
}

internal interface IDrawingWriter
{
    void Clear();

    /// <summary>
    /// The color index is nullable, so a caller can leave it out; the interface leaves what null
    /// means to each implementation.
    /// </summary>
    void WritePoint(Vector32 point, string layerName, int? colorIndex, string label);

    /// <summary>
    /// Unlike WritePolyline, this takes separate start and end widths, an elevation and a scale on
    /// top of the thickness and line type.
    /// </summary>
    void WriteLine(ItemList points, string layerName, int? colorIndex, double thickness, double startWidth, double endWidth, double elevation, double scale, string lineType, string label);

    void WriteCircle(ItemSequence circle, string layerName, int? colorIndex, double radius, double thickness, double elevation, string lineType, string label);

    /// <summary>
    /// Writes many circles that share one radius, layer, color and style, and adds a scale
    /// parameter that the single-circle WriteCircle does not take.
    /// </summary>
    void WriteCircles(IEnumerable<ItemSequence> circles, string layerName, int? colorIndex, double radius, double thickness, double elevation, double scale, string lineType, string label);

    void WritePolyline(ItemList points, string layerName, int? colorIndex, double thickness, string lineType, string label);

    /// <summary>
    /// Takes both an anchor position and a list of outline point lists; alignX and alignY are
    /// nullable, and only this single-line form takes an oblique angle and a character spacing.
    /// </summary>
    void WriteText(ReadOnlyPointList position, IReadOnlyList<ReadOnlyPointList> outline, string text, int? colorIndex, double height, double rotation, string fontName, double widthFactor, double obliqueAngle, double spacing, string layerName, double? alignX, double? alignY, string style);

    /// <summary>
    /// Extends the text parameters with nullable line spacing, width and margin plus an attachment
    /// string; it takes no oblique angle or spacing.
    /// </summary>
    void WriteTextBlock(ReadOnlyPointList position, IReadOnlyList<ReadOnlyPointList> outline, string text, int? colorIndex, double height, double rotation, string fontName, double widthFactor, string layerName, double? alignX, double? alignY, string style, double? lineSpacing, double? width, double? margin, string attachment);
}

internal interface IDrawingFactory
{
    /// <summary>
    /// Thickness here is a LineThickness value, while CreateCircle takes a plain double.
    /// </summary>
    IActiveSelectionView CreateLine(ItemList points, bool closed, Color color, LineThickness thickness, bool visible);

    /// <summary>
    /// Opacity is a float here and a byte in SetMarkerOpacity.
    /// Callers converting between them must do it themselves.
    /// </summary>
    IVisibleElement CreateArea(ReadOnlyFrameList frames, float opacity, Color color, LineThickness thickness, bool filled, bool visible);

    /// <summary>
    /// Returns an IPlottedItem, so the created point can later report its position through
    /// GetGeometry.
    /// </summary>
    IPlottedItem CreatePoint(Vector32 position, bool showLabel, Color color, ColorValue symbol, PointSymbolSize size, bool visible);

    /// <summary>
    /// The only factory method without a visibility flag, and the only one that returns a concrete
    /// type rather than an interface.
    /// </summary>
    CircleShape CreateCircle(Vector32 center, Color color, double radius, double thickness);

    ChildItem CreateText(Vector32 position, string text, Color color, TextSize size, FontStyle fontStyle, ITextStyle textStyle, bool visible);

    ILayerStyle CreateArrow(Surface2 geometry, Color color, bool filled, bool visible);

    IVisibleColorItem CreateDimension(ItemGroup items, Color color, bool visible);
}

/// <summary>
/// Each setter changes one property of one element, taking the element first and the new value
/// second; the setters are grouped by the element interface they accept.
/// </summary>
internal interface IStyleWriter
{
    void SetItemChecked(IPropertyProvider item, bool value);

    void SetItemLabel(IPropertyProvider item, string value);

    /// <summary>
    /// The index is nullable, so a caller can pass no index.
    /// </summary>
    void SetItemIndex(IPropertyProvider item, int? value);

    void SetItemWidth(IPropertyProvider item, int value);

    void SetItemHeight(IPropertyProvider item, int value);

    void SetItemDepth(IPropertyProvider item, int value);

    /// <summary>
    /// Targets an AnchorSource rather than an item, and the anchor is given as a point list.
    /// </summary>
    void SetAnchorPoint(AnchorSource source, ReadOnlyPointList value);

    void SetTextVisible(IStyleOverride item, bool value);

    /// <summary>
    /// Color and size take nullable values for style overrides, unlike the point, line and circle
    /// setters, which require a value.
    /// </summary>
    void SetTextColor(IStyleOverride item, Color? value);

    void SetTextSize(IStyleOverride item, TextSize? value);

    void SetGeometry(PointElement point, Vector32 value);

    void SetPointColor(PointElement point, Color value);

    void SetPointShape(PointElement point, PointSymbolShape value);

    void SetPointSize(PointElement point, PointSymbolSize value);

    void SetPointVisible(PointElement point, bool value);

    void SetPointLabelVisible(PointElement point, bool value);

    void SetPolylinePoints(IPointSymbol polyline, IEnumerable<Vector32> value);

    /// <summary>
    /// Takes the plotted items and the points as two separate lists; the signature does not say how
    /// entries in one list correspond to entries in the other.
    /// </summary>
    void SetPolylineItems(IPointSymbol polyline, IReadOnlyList<IPlottedItem> items, IReadOnlyList<Vector32> points);

    void SetPolylineSegments(IPointSymbol polyline, IEnumerable<IPlottedItem> value);

    void SetPolylineColor(IPointSymbol polyline, Color value);

    void SetPolylineMarkerShape(IPointSymbol polyline, PointSymbolShape value);

    void SetPolylineMarkerSize(IPointSymbol polyline, PointSymbolSize value);

    void SetPolylineClosed(IPointSymbol polyline, bool value);

    void SetPolylineVisible(IPointSymbol polyline, bool value);

    void SetLineGeometry(IStyledItem line, ItemList value);

    void SetLineColor(IStyledItem line, Color value);

    void SetLineThickness(IStyledItem line, LineThickness value);

    void SetAreaGeometry(IStyledLayer area, ReadOnlyFrameList value);

    void SetAreaColor(IStyledLayer area, Color value);

    void SetCircleGeometry(IStrokeStyleProvider circle, ItemSequence value);

    void SetCircleColor(IStrokeStyleProvider circle, Color value);

    void SetCircleThickness(IStrokeStyleProvider circle, LineThickness value);

    void SetCircleFilled(IStrokeStyleProvider circle, bool value);

    void SetArrowColor(IMarkerStyle arrow, Color value);

    void SetArrowThickness(IMarkerStyle arrow, LineThickness value);

    void SetArrowHeadColor(IMarkerStyle arrow, Color value);

    void SetContourInterval(IMarkerStyle arrow, double value);

    void SetArrowVisible(IMarkerStyle arrow, bool value);

    void SetArrowFilled(IMarkerStyle arrow, bool value);

    void SetArrowGeometry(IMarkerStyle arrow, Surface2 value);

    void SetSlopeColor(AccountEvent slope, Color value);

    void SetSlopeStyle(AccountEvent slope, SlopeMeasurementStyle value);

    void SetSlopeTextColor(AccountEvent slope, Color value);

    void SetSlopeTextSize(AccountEvent slope, TextSize value);

    void SetStyleSource(IInputStatus status, TextFlag value);

    void SetRotation(IScalableItem item, double value);

    void SetMarkerSize(IColorLayer layer, float value);

    void SetMarkerColor(IColorLayer layer, Color value);

    void SetMarkerOpacity(IColorLayer layer, byte value);

    void SetLayerIndex(HighlightFeature feature, int? value);

    void SetStrokeWidth(ICompositeItem item, float value);

    /// <summary>
    /// Bounds are passed as four doubles in left, top, right, bottom order.
    /// </summary>
    void SetBounds(ICompositeItem item, double left, double top, double right, double bottom);

    /// <summary>
    /// Takes four colors in one call instead of one value like the other setters.
    /// </summary>
    void RedrawCutFillCellMap(ICompositeItem item, Color first, Color second, Color third, Color fourth);

    void SetLayerSource(HighlightFeature feature, MeasurementRecord2 value);

    void SetLayerId(HighlightFeature feature, Guid value);

    void SetParentLayerId(HighlightFeature feature, Guid value);

    void SetCompositeVisible(ICompositeItem item, bool value);

    void SetSpotHeightAnnotationsVisible(ICompositeItem item, bool value);

    void SetSpotHeightSpacing(ICompositeItem item, double value);

    void SetDimensionOffset(AreaResult result, double value);

    void SetAnnotationSize(IScopedItem annotation, int? value);

    void SetScopedVisible(IScopedItem annotation, bool value);
}

/// <summary>
/// A subclass must implement all five visit methods, one for each item kind it can receive; the
/// base class provides no default behavior.
/// </summary>
internal abstract class ItemVisitor3
{
    public abstract void VisitPolyline(IScalableItem item);

    public abstract void VisitColorLayer(IColorLayer layer);

    public abstract void VisitComposite(ICompositeItem item);

    public abstract void VisitAnnotation(IScopedItem annotation);

    public abstract void VisitArea(AreaResult area);
}
