/*
 * Creates project items of several kinds (polyline, polygon, TIN surface, file-backed grid and
 * image items, TIN terrain modifier) from caller-supplied attributes, each as an explicit
 * IItemFactory method. Every method follows the same path: validate the geometry or file input and
 * return null on rejection, fill annotation defaults where relevant, pack the values into a keyed
 * property array with IsLoaded false, take the next loading order, wrap the item in a
 * kind-specific deferral, record it with undoManager and flush. The last three methods run inside
 * an undoManager.BeginChange scope, and two of them push an extent with the terrain state id to
 * itemChangesSubject before the item is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Domain.Surface;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed partial class ItemFactory : IItemCountStream, IStyleWriter, IEntityVisitor, IItemFactory
{
    /// <summary>
    /// Returns null when the polyline is null or its vertices fail the layer import check;
    /// otherwise returns the new item once its deferred load has been recorded and flushed.
    /// </summary>
    IStyledItem IItemFactory.CreateLineStyle(
        string descriptor,
        int? number,
        int layerId,
        int terrainStateId,
        bool isVisible,
        ItemList polyline3DRaw,
        LineThickness lineThickness,
        Color lineColor,
        bool showNameAnnotation,
        Color? annotationColor,
        TextSize? annotationSize)
    {
        if (polyline3DRaw == null)
        {
            // The exception is thrown and caught on the spot so it reaches ExceptionReporter with
            // a populated stack trace, while the caller only ever receives null and never sees the
            // exception.
            var exception = new ArgumentException(StringResolver.ResolveString(-1973093866));
            try
            {
                throw exception;
            }
            catch (ArgumentException thrown)
            {
                ExceptionReporter.LogException(thrown, false);
            }
            return null;
        }

        // The validator checks the vertex list converted from the raw polyline, not the list
        // itself; a rejection returns null without logging, unlike the null case above.
        if (!ItemValidator.CanImportLayers(
            GeometryExtensions4.ToVertexList(polyline3DRaw)))
        {
            return null;
        }

        // Defaults apply only when the name annotation is shown: with showNameAnnotation true and
        // annotationColor null, Colors.Black and TextSize.Normal are stored, while explicit values
        // are kept; with it false, nulls are stored unchanged.
        if (showNameAnnotation)
        {
            annotationColor ??= Colors.Black;
            annotationSize ??= TextSize.Normal;
        }

        // Every argument is stored under its own PropertyType key, and IsLoaded always starts
        // false here whatever the caller passes.
        var item = new PolylineProperties(new List<ItemProperty>
        {
            new ItemProperty<string>(PropertyType.Descriptor, descriptor),
            new ItemProperty<int?>(PropertyType.Number, number),
            new ItemProperty<int>(PropertyType.LayerId, layerId),
            new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId),
            new ItemProperty<bool>(PropertyType.IsVisible, isVisible),
            new ItemProperty<ItemList>(PropertyType.Polyline3D, polyline3DRaw),
            new ItemProperty<LineThickness>(PropertyType.LineThickness, lineThickness),
            new ItemProperty<Color>(PropertyType.LineColor, lineColor),
            new ItemProperty<bool>(PropertyType.ShowNameAnnotation, showNameAnnotation),
            new ItemProperty<bool>(PropertyType.IsLoaded, false),
            new ItemProperty<Color?>(PropertyType.AnnotationColor, annotationColor),
            new ItemProperty<TextSize?>(PropertyType.AnnotationSize, annotationSize),
        }.ToArray());

        // The order is taken only after validation passes, so rejected calls consume no loading
        // order value.
        var loadingOrder = orderResolver.NextOrder();
        var deferral = DeferLineItem(item, loadingOrder);
        // The deferral goes to the undo manager first and Flush runs afterwards, so the queued
        // load is pushed out before the item is returned.
        undoManager.Record(deferral);
        flushable.Flush();

        return item;
    }

    /// <summary>
    /// Polygon counterpart of the polyline method; returns null on a null polygon or a failed layer
    /// check.
    /// </summary>
    IStrokeStyleProvider IItemFactory.CreateExtendedLineStyle(
        string descriptor,
        int? number,
        int layerId,
        int terrainStateId,
        bool isVisible,
        ItemSequence polygon3DRaw,
        LineThickness lineThickness,
        Color lineColor,
        bool showNameAnnotation,
        bool showAreaAnnotation,
        Color? annotationColor,
        TextSize? annotationSize)
    {
        if (polygon3DRaw == null)
        {
            var exception = new ArgumentException(StringResolver.ResolveString(-1973093427));
            try
            {
                throw exception;
            }
            catch (ArgumentException thrown)
            {
                ExceptionReporter.LogException(thrown, false);
            }
            return null;
        }

        // Unlike the polyline case, the polygon sequence goes to the validator directly with no
        // vertex conversion.
        if (!ItemValidator.CanImportLayers(polygon3DRaw))
        {
            return null;
        }

        // Either flag triggers the defaults: name false with area true still fills a missing color
        // and size.
        if (showNameAnnotation || showAreaAnnotation)
        {
            annotationColor ??= Colors.Black;
            annotationSize ??= TextSize.Normal;
        }

        // Carries ShowAreaAnnotation in addition to the polyline property set and stores the
        // polygon under Polygon3D.
        var item = new StyledProjectItem(new List<ItemProperty>
        {
            new ItemProperty<string>(PropertyType.Descriptor, descriptor),
            new ItemProperty<int?>(PropertyType.Number, number),
            new ItemProperty<int>(PropertyType.LayerId, layerId),
            new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId),
            new ItemProperty<bool>(PropertyType.IsVisible, isVisible),
            new ItemProperty<ItemSequence>(PropertyType.Polygon3D, polygon3DRaw),
            new ItemProperty<LineThickness>(PropertyType.LineThickness, lineThickness),
            new ItemProperty<Color>(PropertyType.LineColor, lineColor),
            new ItemProperty<bool>(PropertyType.ShowNameAnnotation, showNameAnnotation),
            new ItemProperty<bool>(PropertyType.ShowAreaAnnotation, showAreaAnnotation),
            new ItemProperty<bool>(PropertyType.IsLoaded, false),
            new ItemProperty<Color?>(PropertyType.AnnotationColor, annotationColor),
            new ItemProperty<TextSize?>(PropertyType.AnnotationSize, annotationSize),
        }.ToArray());

        // Same sequence as the other factories: next order, kind-specific deferral, record, flush.
        var loadingOrder = orderResolver.NextOrder();
        var deferral = DeferAreaItem(item, loadingOrder);
        undoManager.Record(deferral);
        flushable.Flush();

        return item;
    }

    /// <summary>
    /// Builds a TIN surface item; a null tin is logged and yields null, and a tin whose points fail
    /// the layer check also yields null.
    /// </summary>
    IMarkerStyle IItemFactory.CreateTextStyle(
        string descriptor,
        int? number,
        int layerId,
        int terrainStateId,
        bool isVisible,
        Surface2 tin,
        Color tinLineColor,
        LineThickness tinLineThickness,
        bool showSurfaceTin,
        bool showSurfaceContours,
        Color contourLineColor,
        double contourInterval,
        bool showNameAnnotation,
        Color? annotationColor,
        TextSize? annotationSize)
    {
        if (tin is null)
        {
            var exception = new ArgumentException(StringResolver.ResolveString(-1973093500));
            try
            {
                throw exception;
            }
            catch (ArgumentException thrown)
            {
                ExceptionReporter.LogException(thrown, false);
            }
            return null;
        }

        // The layer check runs on the tin's point set rather than on the surface object.
        if (!ItemValidator.CanImportLayers(tin.GetPoints()))
        {
            return null;
        }

        // Only the name annotation decides the defaults; TIN, contour and interval settings are
        // stored exactly as given, with contourInterval not range-checked here.
        if (showNameAnnotation)
        {
            annotationColor ??= Colors.Black;
            annotationSize ??= TextSize.Normal;
        }

        var item = new TinSurfaceStyle(new List<ItemProperty>
        {
            new ItemProperty<string>(PropertyType.Descriptor, descriptor),
            new ItemProperty<int?>(PropertyType.Number, number),
            new ItemProperty<int>(PropertyType.LayerId, layerId),
            new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId),
            new ItemProperty<bool>(PropertyType.IsVisible, isVisible),
            new ItemProperty<Surface2>(PropertyType.Tin, tin),
            new ItemProperty<Color>(PropertyType.TinLineColor, tinLineColor),
            new ItemProperty<LineThickness>(PropertyType.TinLineThickness, tinLineThickness),
            new ItemProperty<bool>(PropertyType.ShowSurfaceTin, showSurfaceTin),
            new ItemProperty<bool>(PropertyType.ShowSurfaceContours, showSurfaceContours),
            new ItemProperty<Color>(PropertyType.ContourLineColor, contourLineColor),
            new ItemProperty<double>(PropertyType.ContourInterval, contourInterval),
            new ItemProperty<bool>(PropertyType.ShowNameAnnotation, showNameAnnotation),
            new ItemProperty<bool>(PropertyType.IsLoaded, false),
            new ItemProperty<Color?>(PropertyType.AnnotationColor, annotationColor),
            new ItemProperty<TextSize?>(PropertyType.AnnotationSize, annotationSize),
        }.ToArray());

        var loadingOrder = orderResolver.NextOrder();
        // Uses DeferTextItem, the deferral for this item kind.
        var deferral = DeferTextItem(item, loadingOrder);
        undoManager.Record(deferral);
        flushable.Flush();

        return item;
    }

    /// <summary>
    /// Builds a file-backed item whose scale is validated from the file text when the file flag is
    /// set.
    /// </summary>
    IScalableItem IItemFactory.CreateNumericLabel(
        string descriptor, 
        int? number, 
        int layerId, 
        int terrainStateId, 
        bool isVisible, 
        TextFlag validatedFile, 
        int readOrder, 
        ReadOnlyPointList clipPolygon, 
        double offsetZ)
    {
        // The change scope wraps the whole body, and the using block disposes it even on the early
        // null return.
        using (undoManager.BeginChange())
        {
            // extent stays null when the file flag is not set, because only TryParseScale assigns
            // it.
            Envelope extent = null;

            // With the flag set, a failed parse returns null before any change notification or
            // loading order is taken; with the flag clear, no parsing happens at all.
            if (validatedFile.GetFlag()
                && !ItemValidator.TryParseScale(
                    validatedFile.GetText(),
                    offsetZ,
                    out extent))
            {
                return null;
            }

            // Subscribers receive the footprint rectangle paired with terrainStateId before the
            // item is created, within the same change scope.
            itemChangesSubject.OnNext(new Tuple<Rectangle2, int>(GeometryExtensions.Footprint(extent), terrainStateId));

            // Stores offsetZ both as a property and, above, as an input to scale parsing;
            // clipPolygon is stored without inspection.
            var item = new SurveyItem2(new List<ItemProperty>
            {
                new ItemProperty<string>(PropertyType.Descriptor, descriptor),
                new ItemProperty<int?>(PropertyType.Number, number),
                new ItemProperty<int>(PropertyType.LayerId, layerId),
                new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId),
                new ItemProperty<bool>(PropertyType.IsVisible, isVisible),
                new ItemProperty<TextFlag>(PropertyType.ValidatedFileName, validatedFile),
                new ItemProperty<int>(PropertyType.ReadOrder, readOrder),
                new ItemProperty<ReadOnlyPointList>(PropertyType.ClipPolygon, clipPolygon),
                new ItemProperty<bool>(PropertyType.IsLoaded, false),
                new ItemProperty<double>(PropertyType.OffsetZ, offsetZ),
            }.ToArray());

            var loadingOrder = orderResolver.NextOrder();
            var deferral = DeferGridItem(item, loadingOrder);
            // Inside BeginChange, the enqueue and flush are grouped with the extent notification
            // until the batch is disposed.
            undoManager.Record(deferral);
            flushable.Flush();

            return item;
        }
    }

    /// <summary>
    /// Builds a file-backed image item; when the file flag is set, the file text must pass the
    /// format check or null is returned.
    /// </summary>
    IColorLayer IItemFactory.CreateFloatLabel(
        string descriptor, 
        int? number, 
        int layerId, 
        int terrainStateId, 
        bool isVisible, 
        TextFlag validatedFile,
        int readOrder, 
        float imageTransparency, 
        Color imageNoDataColor,
        byte imageNoDataTolerance,
        ReadOnlyPointList clipPolygon)
    {
        // Same change scope as the grid method, but this method sends no extent notification.
        using (undoManager.BeginChange())
        {
            if (validatedFile.GetFlag()
                && !ItemValidator.IsSupportedFormat(validatedFile.GetText()))
            {
                return null;
            }

            // Transparency, no-data color and tolerance are stored as given; no range check is
            // applied to imageTransparency here.
            var item = new BorderNode(new List<ItemProperty>
            {
                new ItemProperty<string>(PropertyType.Descriptor, descriptor),
                new ItemProperty<int?>(PropertyType.Number, number),
                new ItemProperty<int>(PropertyType.LayerId, layerId),
                new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId),
                new ItemProperty<bool>(PropertyType.IsVisible, isVisible),
                new ItemProperty<TextFlag>(PropertyType.ValidatedFileName, validatedFile),
                new ItemProperty<int>(PropertyType.ReadOrder, readOrder),
                new ItemProperty<float>(PropertyType.ImageTransparency, imageTransparency),
                new ItemProperty<Color>(PropertyType.ImageNoDataColor, imageNoDataColor),
                new ItemProperty<byte>(PropertyType.ImageNoDataTolerance, imageNoDataTolerance),
                new ItemProperty<ReadOnlyPointList>(PropertyType.ClipPolygon, clipPolygon),
                new ItemProperty<bool>(PropertyType.IsLoaded, false),
            }.ToArray());

            var loadingOrder = orderResolver.NextOrder();
            // Uses DeferProfileItem, the deferral for this item kind.
            var deferral = DeferProfileItem(item, loadingOrder);
            undoManager.Record(deferral);
            flushable.Flush();

            return item;
        }
    }

    /// <summary>
    /// Builds a TIN terrain modifier; the tin check runs unconditionally, with no file flag
    /// involved.
    /// </summary>
    ITerrainSource IItemFactory.CreateTerrainModifier(
        string descriptor,
        int? number,
        int layerId,
        int terrainStateId,
        bool isVisible,
        Surface2 tin,
        int readOrder,
        TinTerrainModifierType modifierType)
    {
        using (undoManager.BeginChange())
        {
            // A tin rejected by CanImportProfile returns null inside the change scope, before any
            // notification.
            if (!ItemValidator.CanImportProfile(tin))
            {
                return null;
            }

            // Pushes the tin's bounding box with terrainStateId to subscribers before the item and
            // its deferral exist.
            itemChangesSubject.OnNext(new Tuple<Rectangle2, int>(MeshExtensions.GetBoundingBox(tin), terrainStateId));

            // modifierType is stored under TinTerrainModifierType alongside the shared identity
            // properties and readOrder.
            var item = new BranchItemModel(new List<ItemProperty>
            {
                new ItemProperty<string>(PropertyType.Descriptor, descriptor),
                new ItemProperty<int?>(PropertyType.Number, number),
                new ItemProperty<int>(PropertyType.LayerId, layerId),
                new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId),
                new ItemProperty<bool>(PropertyType.IsVisible, isVisible),
                new ItemProperty<Surface2>(PropertyType.Tin, tin),
                new ItemProperty<int>(PropertyType.ReadOrder, readOrder),
                new ItemProperty<TinTerrainModifierType>(PropertyType.TinTerrainModifierType, modifierType),
                new ItemProperty<bool>(PropertyType.IsLoaded, false),
            }.ToArray());

            var loadingOrder = orderResolver.NextOrder();
            // Uses DeferSurfaceItem, then records and flushes inside the still-open change scope.
            var deferral = DeferSurfaceItem(item, loadingOrder);
            undoManager.Record(deferral);
            flushable.Flush();

            return item;
        }
    }
}
