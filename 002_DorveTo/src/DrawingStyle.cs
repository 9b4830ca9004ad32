using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// The user's drawing style settings: colours, sizes and thicknesses that new items and the
/// drawing tools use. Each value is read as a property and changed through its setter.
/// </summary>
internal interface DrawingStyle
{
    Color PointSymbolColor { get; }

    PointSymbolShape PointSymbolShape { get; }

    PointSymbolSize PointSymbolSize { get; }

    Color PolylineColor { get; }

    LineThickness PolyLineThickness { get; }

    Color TemporaryVertexColor { get; }

    Color TemporaryLineSegmentColor { get; }

    Color TinLineColor { get; }

    Color ContourLineColor { get; }

    Color MeasurementLineColor { get; }

    Color MeasurementTextColor { get; }

    TextSize MeasurementTextSize { get; }

    SlopeMeasurementStyle MeasurementSlopeStyle { get; }

    double ContourInterval { get; }

    LineThickness TinLineThickness { get; }

    bool ShowSurfaceTin { get; }

    bool ShowSurfaceContours { get; }

    Color TextColor { get; }

    TextSize TextSize { get; }

    void SetPointSymbolColor(Color newPointSymbolColor);

    void SetPointSymbolShape(PointSymbolShape newPointSymbolShape);

    void SetPointSymbolSize(PointSymbolSize newPointSymbolSize);

    void SetPolylineColor(Color newPolylineColor);

    void SetPolylineThickness(LineThickness newLineThickness);

    void SetTemporaryVertexColor(Color newTemporaryVertexColor);

    void SetTemporaryLineSegmentColor(Color newTemporaryLineSegmentColor);

    void SetTinLineColor(Color newTinLineColor);

    void SetContourLineColor(Color newContourLineColor);

    void SetContourInterval(double newContourInterval);

    void SetTinLineThickness(LineThickness newTinLineThickness);

    void SetShowSurfaceTin(bool newShowSurfaceTin);

    void SetShowSurfaceContours(bool newShowSurfaceContours);

    void SetTextColor(Color newTextColor);

    void SetTextSize(TextSize newTextSize);

    void SetMeasurementLineColor(Color newMeasurementLineColor);

    void SetMeasurementTextColor(Color newMeasurementTextColor);

    void SetMeasurementTextSize(TextSize newMeasurementTextSize);

    void SetMeasurementSlopeStyle(SlopeMeasurementStyle newMeasurementSlopeStyle);
}
