/// <summary>
/// Builds drawing items of fifteen kinds, and each Create method returns its own type. Every method
/// starts with a name, a nullable group id, a layer index and a draw order. All but
/// CreatePositionLabel then take a visibility flag. The remaining parameters give geometry
/// (Vector32 positions, item lists or sequences, Surface2, point or frame lists) followed by style
/// such as color, thickness, symbol shape and size. Seven methods end with a nullable text color
/// and text size. CreatePointStyle and CreatePointSet share styling, one taking a single position
/// and the other a collection. CreateExtendedLineStyle adds isSmooth and takes an ItemSequence
/// instead of an ItemList.
/// </summary>
internal interface IItemFactory
{
    PointElement CreatePointStyle(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        Vector32 position,
        DorveTo.Core.Common.Domain.Drawing.PointSymbolShape shape,
        DorveTo.Core.Common.Domain.Drawing.PointSymbolSize size,
        DorveTo.Core.Common.Toolkit.Color.Color color,
        bool showName,
        bool showCode,
        bool showElevation,
        System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color> textColor,
        System.Nullable<DorveTo.Core.Common.Domain.Drawing.TextSize> textSize);
    IStyledItem CreateLineStyle(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        ItemList items,
        DorveTo.Core.Common.Domain.Drawing.LineThickness thickness,
        DorveTo.Core.Common.Toolkit.Color.Color color,
        bool isClosed,
        System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color> textColor,
        System.Nullable<DorveTo.Core.Common.Domain.Drawing.TextSize> textSize);
    IStrokeStyleProvider CreateExtendedLineStyle(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        ItemSequence items,
        DorveTo.Core.Common.Domain.Drawing.LineThickness thickness,
        DorveTo.Core.Common.Toolkit.Color.Color color,
        bool isClosed,
        bool isSmooth,
        System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color> textColor,
        System.Nullable<DorveTo.Core.Common.Domain.Drawing.TextSize> textSize);
    IMarkerStyle CreateTextStyle(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        Surface2 surface,
        DorveTo.Core.Common.Toolkit.Color.Color color,
        DorveTo.Core.Common.Domain.Drawing.LineThickness thickness,
        bool showEdges,
        bool showFill,
        DorveTo.Core.Common.Toolkit.Color.Color fillColor,
        double opacity,
        bool showLabel,
        System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color> textColor,
        System.Nullable<DorveTo.Core.Common.Domain.Drawing.TextSize> textSize);
    IScalableItem CreateNumericLabel(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        TextFlag flags,
        int count,
        ReadOnlyPointList points,
        double value);
    IColorLayer CreateFloatLabel(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        TextFlag flags,
        int count,
        float value,
        DorveTo.Core.Common.Toolkit.Color.Color color,
        byte alpha,
        ReadOnlyPointList points);
    ITerrainSource CreateTerrainModifier(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        Surface2 surface,
        int index,
        DorveTo.Core.Common.Domain.Surface.TinTerrainModifierType modifierType);
    IDocumentModel2 CreateDocumentModel(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        ReadOnlyPointList points,
        int count,
        double value);
    AccountEvent CreateSlopeLabel(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        ItemList items,
        DorveTo.Core.Common.Toolkit.Color.Color color,
        DorveTo.Core.Common.Domain.Drawing.TextSize textSize,
        DorveTo.Core.Common.Toolkit.Color.Color textColor,
        DorveTo.Core.Common.Domain.Drawing.SlopeMeasurementStyle style,
        MeasurementKind kind);
    PositionItem CreatePositionLabel(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        DorveTo.Core.Engine.Domain.Navigation.Position position);
    /// <summary>
    /// Cut and fill each have their own min and max colour and min and max difference; the name,
    /// volume and spot-height annotations are toggled by showNameAnnotation, showVolumeAnnotation
    /// and showSpotHeightAnnotations, and spotHeightSpacing sets the spot-height spacing.
    /// </summary>
    ICompositeItem CreateContourLabel(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        int count,
        ReadOnlyPointList clipPolygon,
        float imageTransparency,
        DorveTo.Core.Common.Toolkit.Color.Color minCutColor,
        DorveTo.Core.Common.Toolkit.Color.Color maxCutColor,
        double minCutDifference,
        double maxCutDifference,
        DorveTo.Core.Common.Toolkit.Color.Color minFillColor,
        DorveTo.Core.Common.Toolkit.Color.Color maxFillColor,
        double minFillDifference,
        double maxFillDifference,
        System.Collections.Generic.IList<MeasurementRecord2> volumeHistory,
        bool showNameAnnotation,
        bool showVolumeAnnotation,
        bool showSpotHeightAnnotations,
        System.Nullable<int> referenceStateId,
        Surface2 referenceTin,
        System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color> annotationColor,
        System.Nullable<DorveTo.Core.Common.Domain.Drawing.TextSize> annotationSize,
        double spotHeightSpacing);
    IScopedItem CreateContourSet(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        System.Nullable<int> index,
        System.Collections.Generic.IList<MeasurementRecord2> records,
        bool showLabels,
        bool showValues,
        Surface2 surface,
        ReadOnlyPointList points,
        System.Nullable<int> selectedIndex,
        System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color> textColor,
        System.Nullable<DorveTo.Core.Common.Domain.Drawing.TextSize> textSize);
    IPointSymbol CreatePointSet(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        DorveTo.Core.Common.Domain.Drawing.PointSymbolShape shape,
        DorveTo.Core.Common.Domain.Drawing.PointSymbolSize size,
        DorveTo.Core.Common.Toolkit.Color.Color color,
        bool showName,
        bool showCode,
        bool showElevation,
        System.Collections.Generic.IReadOnlyCollection<Vector32> positions,
        System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color> textColor,
        System.Nullable<DorveTo.Core.Common.Domain.Drawing.TextSize> textSize);
    AreaResult CreateDistanceLabel(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        double distance,
        ReadOnlyPointList points);
    IStyledLayer CreateColorLabel(
        string name,
        System.Nullable<int> groupId,
        int layerIndex,
        int drawOrder,
        bool isVisible,
        ReadOnlyFrameList frames,
        DorveTo.Core.Common.Toolkit.Color.Color color,
        bool isFilled,
        System.Nullable<DorveTo.Core.Common.Toolkit.Color.Color> textColor,
        System.Nullable<DorveTo.Core.Common.Domain.Drawing.TextSize> textSize);
}
