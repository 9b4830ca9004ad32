/*
 * Creates world items of five kinds (survey boundaries, slope labels, position labels, contour
 * labels and contour sets), each as an object holding a typed property array. Every creator
 * follows one path: optionally validate the geometry and return null if it is rejected, build the
 * properties with IsLoaded set to false, take the next number from orderResolver, wrap the item
 * and that number in a deferred delegate, record it with undoManager, then call flushable.Flush.
 * Only the boundary and contour-label creators open an undoManager change batch around this path.
 * Only the boundary creator also publishes its extent on itemChangesSubject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Engine.Domain.Navigation;

/// <summary>
///     A factory which can validate and create domain items within the world
/// </summary>
internal sealed partial class ItemFactory : IItemCountStream, IStyleWriter, IEntityVisitor, IItemFactory
{
    /// <summary>
    /// Returns null when the polygon and offset fail import validation; otherwise returns the new
    /// SurveyItem, already recorded with the undo manager and flushed.
    /// </summary>
    IDocumentModel2 IItemFactory.CreateDocumentModel(string name, int? number, int layerId,
        int terrainStateId, bool isVisible, ReadOnlyPointList polygon2D, int readOrder, double offset)
    {
        // Validation, extent reporting, id allocation and queuing all run in one change batch.
        using (undoManager.BeginChange())
        {
            // Rejected input leaves the method before any extent is published or order number is
            // taken, so a failed import leaves no trace. Because the return sits inside the using
            // block, the change batch is still disposed.
            if (!ItemValidator.CanImport(polygon2D, offset))
                return null;

            // Publishes the polygon's shape paired with the terrain state id, so subscribers learn
            // the affected area before the item exists.
            itemChangesSubject.OnNext(new Tuple<Rectangle2, int>(GeometryExtensions5.ToShape(polygon2D), terrainStateId));
            // IsLoaded always starts false here; the item carries all its data as ItemProperty
            // entries rather than fields.
            var surface = new SurveyItem(new List<ItemProperty>
                {
                    new ItemProperty<string>(PropertyType.Descriptor, name),
                    new ItemProperty<int?>(PropertyType.Number, number),
                    new ItemProperty<int>(PropertyType.LayerId, layerId),
                    new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId),
                    new ItemProperty<bool>(PropertyType.IsVisible, isVisible),
                    new ItemProperty<ReadOnlyPointList>(PropertyType.Polygon2D, polygon2D),
                    new ItemProperty<int>(PropertyType.ReadOrder, readOrder),
                    new ItemProperty<double>(PropertyType.Offset, offset),
                    new ItemProperty<bool>(PropertyType.IsLoaded, false)
                }.ToArray());
            // The order number is taken only after validation succeeds, so rejected calls consume
            // no numbers.
            var id = orderResolver.NextOrder();
            Func<Func<object>> siteModelDelegate = DeferBoundaryItem(surface, id);
            // Recording happens before Flush, so the flush sees the newly queued item.
            undoManager.Record(siteModelDelegate);
            flushable.Flush();
            return surface;
        }
    }

    /// <summary>
    /// Unlike the boundary creator, this runs outside any undoManager change batch, and it
    /// publishes nothing on itemChangesSubject.
    /// </summary>
    AccountEvent IItemFactory.CreateSlopeLabel(string name, int? number, int layerId,
        int terrainStateId, bool isVisible, ItemList polyline3D,
        Color annotationColor, TextSize annotationSize, Color lineColor, SlopeMeasurementStyle slopeMeasurementStyle,
        MeasurementKind alignmentType)
    {
        // Validation checks the 3D polyline after converting it to a vertex list; a rejected line
        // returns null before any order number is used.
        if (!ItemValidator.CanImportLayers(GeometryExtensions4.ToVertexList(polyline3D)))
            return null;

        var alignment = new DrawingPropertySet(new List<ItemProperty>
            {
                new ItemProperty<string>(PropertyType.Descriptor, name),
                new ItemProperty<int?>(PropertyType.Number, number),
                new ItemProperty<int>(PropertyType.LayerId, layerId),
                new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId),
                new ItemProperty<bool>(PropertyType.IsVisible, isVisible),
                new ItemProperty<ItemList>(PropertyType.Polyline3D, polyline3D),
                new ItemProperty<MeasurementKind>(PropertyType.MeasurementType, alignmentType),
                new ItemProperty<Color>(PropertyType.AnnotationColor, annotationColor),
                new ItemProperty<TextSize>(PropertyType.AnnotationSize, annotationSize),
                new ItemProperty<Color>(PropertyType.LineColor, lineColor),
                new ItemProperty<SlopeMeasurementStyle>(PropertyType.SlopeMeasurementStyle, slopeMeasurementStyle),
                new ItemProperty<bool>(PropertyType.IsLoaded, false),

            }.ToArray());
        var id = orderResolver.NextOrder();
        Func<Func<object>> siteModelDelegate = DeferProfileLineItem(alignment, id);
        undoManager.Record(siteModelDelegate);
        flushable.Flush();
        return alignment;
    }

    /// <summary>
    /// Takes no validation step and can never return null through a rejection branch.
    /// </summary>
    PositionItem IItemFactory.CreatePositionLabel(string name, int? number, int layerId,
        int terrainStateId, Position position)
    {
        // The position is stored as two separate properties, Location and Rotation, rather than as
        // one value.
        var machine = new PositionedItem(new List<ItemProperty>
            {
                new ItemProperty<string>(PropertyType.Descriptor, name),
                new ItemProperty<int?>(PropertyType.Number, number),
                new ItemProperty<int>(PropertyType.LayerId, layerId),
                new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId),
                new ItemProperty<Vector32>(PropertyType.Location, position.Location),
                new ItemProperty<Quaternion>(PropertyType.Rotation, position.Rotation),
                new ItemProperty<bool>(PropertyType.IsLoaded, false)
            }.ToArray());

        var id = orderResolver.NextOrder();
        Func<Func<object>> siteModelDelegate = DeferRouteItem(machine, id);
        undoManager.Record(siteModelDelegate);
        flushable.Flush();
        return machine;
    }

    /// <summary>
    /// Returns null for a missing or rejected clip polygon. Otherwise it returns the
    /// CutFillStyleSettings after applying annotation defaults and clamping the maximum
    /// differences.
    /// </summary>
    ICompositeItem IItemFactory.CreateContourLabel(string name, int? number, int layerId,
        int terrainStateId, bool isVisible, int readOrder, ReadOnlyPointList clipPolygon, float imageTransparency,
        Color minCutColor, Color maxCutColor,
        double minCutDifference, double maxCutDifference,
        Color minFillColor, Color maxFillColor,
        double minFillDifference, double maxFillDifference,
        IList<MeasurementRecord2> volumeHistory, bool shownameAnnotation,
        bool showVolumeAnnotation, bool showSpotHeightAnnotations, int? referenceStateId, Surface2 referenceTin,
        Color? annotationColor, TextSize? annotationSize,
        double spotHeightSpacing)
    {
        using (undoManager.BeginChange())
        {
            // The null check comes before CanImport, so CanImport is never given a null polygon
            // from this method.
            if (clipPolygon == null)
                return null;
            if (!ItemValidator.CanImport(clipPolygon))
                return null;

            // If any of the three annotation kinds is shown, a missing colour becomes black and a
            // missing size becomes Normal. When all three are off, null values are stored
            // unchanged.
            if (shownameAnnotation || showVolumeAnnotation || showSpotHeightAnnotations)
            {
                annotationColor = annotationColor ?? Colors.Black;
                annotationSize = annotationSize ?? TextSize.Normal;
            }
            // Keeps the fill maximum at least 0.01 above the minimum. For example, a minimum of
            // 2.0 with a maximum of 1.0 yields 2.01, while a maximum of 5.0 stays 5.0.
            maxFillDifference = Math.Max(maxFillDifference, minFillDifference + 1E-2);
            // The cut maximum is pushed in the other direction, to at most 0.01 below the minimum.
            // For example, a minimum of -1.0 with a maximum of 0.0 yields -1.01, while a maximum
            // of -3.0 stays -3.0.
            maxCutDifference = Math.Min(maxCutDifference, minCutDifference - 1E-2);
            var items = new List<ItemProperty>();
            items.Add(new ItemProperty<string>(PropertyType.Descriptor, name));
            items.Add(new ItemProperty<int?>(PropertyType.Number, number));
            items.Add(new ItemProperty<int>(PropertyType.LayerId, layerId));
            items.Add(new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId));
            items.Add(new ItemProperty<bool>(PropertyType.IsVisible, isVisible));
            items.Add(new ItemProperty<int>(PropertyType.ReadOrder, readOrder));
            items.Add(new ItemProperty<float>(PropertyType.ImageTransparency, imageTransparency));
            items.Add(new ItemProperty<ReadOnlyPointList>(PropertyType.ClipPolygon, clipPolygon));
            items.Add(new ItemProperty<bool>(PropertyType.IsLoaded, false));
            items.Add(new ItemProperty<Color>(PropertyType.MinCutColor, minCutColor));
            items.Add(new ItemProperty<Color>(PropertyType.MaxCutColor, maxCutColor));
            items.Add(new ItemProperty<Color>(PropertyType.MinFillColor, minFillColor));
            items.Add(new ItemProperty<Color>(PropertyType.MaxFillColor, maxFillColor));
            items.Add(new ItemProperty<double>(PropertyType.MinCutDifference, minCutDifference));
            items.Add(new ItemProperty<double>(PropertyType.MaxCutDifference, maxCutDifference));
            items.Add(new ItemProperty<double>(PropertyType.MinFillDifference, minFillDifference));
            items.Add(new ItemProperty<double>(PropertyType.MaxFillDifference, maxFillDifference));
            items.Add(new ItemProperty<int?>(PropertyType.ReferenceStateId, referenceStateId));
            items.Add(new ItemProperty<bool>(PropertyType.ShowNameAnnotation, shownameAnnotation));
            items.Add(new ItemProperty<bool>(PropertyType.ShowVolumeAnnotation, showVolumeAnnotation));
            items.Add(new ItemProperty<bool>(PropertyType.ShowSpotHeightAnnotations, showSpotHeightAnnotations));
            items.Add(new ItemProperty<Surface2>(PropertyType.ReferenceTin, referenceTin));
            items.Add(new ItemProperty<Color?>(PropertyType.AnnotationColor, annotationColor));
            items.Add(new ItemProperty<TextSize?>(PropertyType.AnnotationSize, annotationSize));
            items.Add(new ItemProperty<double>(PropertyType.SpotHeightSpacing, spotHeightSpacing));
            // With no history the VolumeHistory property is left out entirely rather than stored
            // as null.
            if (volumeHistory != null)
                items.Add(new ItemProperty<IList<MeasurementRecord2>>(PropertyType.VolumeHistory, volumeHistory));
            // All properties, including the clamped differences and the defaulted annotation
            // values, go into the item through this one array.
            var raster = new CutFillStyleSettings(items.ToArray());
            var id = orderResolver.NextOrder();
            Func<Func<object>> siteModelDelegate = DeferContourItem(raster, id);
            undoManager.Record(siteModelDelegate);
            flushable.Flush();
            return raster;
        }
    }

    /// <summary>
    /// Returns null when clipPolygon fails the point import check. Otherwise it returns the new
    /// LayerNode, recorded and flushed. No change batch is opened.
    /// </summary>
    IScopedItem IItemFactory.CreateContourSet(string name, int? number, int layerId,
        int terrainStateId, bool isVisible, int? stockpileMaterial, IList<MeasurementRecord2> volumeHistory,
        bool shownameAnnotation, bool showVolumeAnnotation, Surface2 referenceTin, ReadOnlyPointList clipPolygon,
        int? referenceStateId, Color? annotationColor, TextSize? annotationSize)
    {
        // This uses the point-based check, whereas the contour label checks its clip polygon with
        // CanImport after an explicit null check.
        if (!ItemValidator.CanImportPoints(clipPolygon))
            return null;

        // Only the name and volume flags trigger the black/Normal defaults here, because this item
        // has no spot-height annotation option.
        if (shownameAnnotation || showVolumeAnnotation)
        {
            annotationColor = annotationColor ?? Colors.Black;
            annotationSize = annotationSize ?? TextSize.Normal;
        }
        var items = new List<ItemProperty>();
        items.Add(new ItemProperty<string>(PropertyType.Descriptor, name));
        items.Add(new ItemProperty<int?>(PropertyType.Number, number));
        items.Add(new ItemProperty<int>(PropertyType.LayerId, layerId));
        items.Add(new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId));
        items.Add(new ItemProperty<bool>(PropertyType.IsVisible, isVisible));
        items.Add(new ItemProperty<bool>(PropertyType.IsLoaded, false));
        items.Add(new ItemProperty<int?>(PropertyType.StockpileMaterial, stockpileMaterial));
        items.Add(new ItemProperty<bool>(PropertyType.ShowNameAnnotation, shownameAnnotation));
        items.Add(new ItemProperty<bool>(PropertyType.ShowVolumeAnnotation, showVolumeAnnotation));
        items.Add(new ItemProperty<Surface2>(PropertyType.ReferenceTin, referenceTin));
        items.Add(new ItemProperty<ReadOnlyPointList>(PropertyType.ClipPolygon, clipPolygon));
        items.Add(new ItemProperty<int?>(PropertyType.ReferenceStateId, referenceStateId));
        items.Add(new ItemProperty<Color?>(PropertyType.AnnotationColor, annotationColor));
        items.Add(new ItemProperty<TextSize?>(PropertyType.AnnotationSize, annotationSize));
        // As in the contour label, a null history means the VolumeHistory property is omitted from
        // the array.
        if (volumeHistory != null)
            items.Add(new ItemProperty<IList<MeasurementRecord2>>(PropertyType.VolumeHistory, volumeHistory));
        // The finished property array becomes a LayerNode, which is then deferred with the next
        // order number in the same way as the other items.
        var layerNode = new LayerNode(items.ToArray());
        var id = orderResolver.NextOrder();
        Func<Func<object>> siteModelDelegate = DeferTraverseItem(layerNode, id);
        undoManager.Record(siteModelDelegate);
        flushable.Flush();
        return layerNode;
    }
}
