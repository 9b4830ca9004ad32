using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Facade;
using MeasurementSystem = DorveTo.Core.Common.Domain.MeasurementSystem;

/// <summary>
/// Builds the drawable shapes of surfaces, highlights, filled layers and slope measurements.
/// </summary>
internal interface FeatureLookup
{
    List<IActiveSelectionView> CreateSurfaceTin(IMarkerStyle style);
    List<IActiveSelectionView> CreateSurfaceContours(IMarkerStyle style);
    List<IActiveSelectionView> CreateHighlight(HighlightFeature feature);
    Tuple<List<IVisibleElement>, IVisibleColorItem> CreateLayerShapes(LayerNode node);
    List<IPlottedItem> CreateSlopePoints(AccountEvent item);
    List<ChildItem> CreateSlopeLengthLabels(AccountEvent item, MeasurementSystem.UnitSet units, MeasurementSystem.UnitSet? displayUnits);
    List<ChildItem> CreateSlopePercentLabels(AccountEvent item, MeasurementSystem.UnitSet units);
    List<IActiveSelectionView> CreateSlopeLines(AccountEvent item);
}
