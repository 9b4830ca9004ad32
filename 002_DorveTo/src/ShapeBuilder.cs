/*
 * Turns surface styles, highlight features, layer nodes and slope measurements into drawing
 * objects made by the injected IDrawingFactory. Surface lines are locked through DrawingLayer when
 * their style reports GetLocked. Layer shapes take their colour and opacity from IMaterialPalette.
 * All slope members share four private builders: lines, style points, length labels and percent
 * labels. The FeatureLookup slope methods pass the item's own visibility and make lines and points
 * selectable. BuildSlopeDrawables makes everything visible and lines and points not selectable,
 * then concatenates the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Facade;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;
using Colors = DorveTo.Core.Common.Toolkit.Color.Colors;
using MeasurementSystem = DorveTo.Core.Common.Domain.MeasurementSystem;

internal sealed class ShapeBuilder : FeatureLookup, ILabelBuilder
{
    private readonly IDrawingFactory drawingFactory;
    private readonly DrawingLayer drawingLayer;
    private readonly IMaterialPalette materialPalette;

    public ShapeBuilder(
        IDrawingFactory drawingFactory,
        DrawingLayer drawingLayer,
        IMaterialPalette materialPalette)
    {
        this.drawingFactory = drawingFactory;
        this.drawingLayer = drawingLayer;
        this.materialPalette = materialPalette;
    }

    /// <summary>
    /// Casts style to TinSurfaceStyle, so any other IMarkerStyle throws InvalidCastException. When
    /// ShowSurfaceTin is set, every TIN arc is drawn as a two-point line. Otherwise the mesh
    /// outline is traced and drawn as the leader ring followed by each member ring, so the leader
    /// comes first in the list.
    /// </summary>
    List<IActiveSelectionView> FeatureLookup.CreateSurfaceTin(IMarkerStyle style)
    {
        var surfaceStyle = (TinSurfaceStyle)style;
        var surface = style.Tin;
        var color = style.TinLineColor;
        var thickness = style.TinLineThickness;
        var showTin = style.ShowSurfaceTin;

        // Lines are visible only when the style is visible and GetVisible returns false; IsVisible
        // true with GetVisible true yields hidden lines.
        var visible = style.IsVisible && !surfaceStyle.GetVisible();

        var result = new List<IActiveSelectionView>();

        if (showTin)
        {
            var points = surface.GetPoints();
            // edge.First and edge.Second index into points, so every arc must refer to vertices
            // that exist.
            foreach (var edge in surface.GetArcs())
            {
                var line = GeometryExtensions4.MakeValidRing(
                    new[]
                    {
                        points[edge.First],
                        points[edge.Second],
                    });

                var drawing = drawingFactory.CreateLine(
                    line,
                    visible,
                    color,
                    thickness,
                    true);

                // Locking is applied to each drawing after it is created, so every line of a
                // locked style ends up locked.
                if (surfaceStyle.GetLocked())
                {
                    drawingLayer.SetLocked(
                        drawing,
                        true);
                }

                result.Add(drawing);
            }
        }
        else
        {
            var outline = MeshExtensions.TraceOutline(surface);
            var leader = drawingFactory.CreateLine(
                GeometryExtensions5.ToClosedRing(outline.GetLeader()),
                visible,
                color,
                thickness,
                true);

            if (surfaceStyle.GetLocked())
            {
                drawingLayer.SetLocked(leader, true);
            }

            result.Add(leader);

            foreach (var member in outline.GetMembers())
            {
                var drawing = drawingFactory.CreateLine(
                    GeometryExtensions5.ToClosedRing(member),
                    visible,
                    color,
                    thickness,
                    true);

                if (surfaceStyle.GetLocked())
                {
                    drawingLayer.SetLocked(drawing, true);
                }

                result.Add(drawing);
            }
        }

        return result;
    }

    List<IActiveSelectionView> FeatureLookup.CreateSurfaceContours(IMarkerStyle style)
    {
        var surfaceStyle = (TinSurfaceStyle)style;
        var surface = style.Tin;
        var color = style.ContourLineColor;
        var interval = style.ContourInterval;
        var showContours = style.ShowSurfaceContours;

        var visible = style.IsVisible && !surfaceStyle.GetVisible();

        // This check runs before showContours is read, so a non-positive interval throws even when
        // contours are off. It also keeps the 5 * interval divisor below from being zero.
        if (interval <= 0)
        {
            throw new InvalidOperationException(
                string.Format(
                    StringResolver.ResolveString(-1973094254),
                    interval));
        }

        var result = new List<IActiveSelectionView>();
        if (showContours)
        {
            foreach (var group in MeshExtensions.ContourGroups(
                         surface,
                         interval))
            {
                // Every fifth contour level gets emphasis: thickness 2 when the group key is a
                // multiple of 5 * interval within 0.0001, else 0. With interval 2, key 10 gives 10
                // % 10 = 0 and thickness 2, and key 12 gives 2 and thickness 0. Math.Abs covers
                // negative keys such as -10.
                var thickness = (LineThickness)(
                    Math.Abs(
                        group.Key % (5 * interval)) <
                    0.0001
                        ? 2
                        : 0);

                foreach (var line in group)
                {
                    var drawing = drawingFactory.CreateLine(
                        line,
                        visible,
                        color,
                        thickness,
                        true);

                    if (surfaceStyle.GetLocked())
                    {
                        drawingLayer.SetLocked(drawing, true);
                    }

                    result.Add(drawing);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Produces lines only for features with a surface; otherwise the list is empty. Each arc
    /// becomes a white fine line, with false in the positions where the other calls pass visibility
    /// and selectability.
    /// </summary>
    List<IActiveSelectionView> FeatureLookup.CreateHighlight(
        HighlightFeature feature)
    {
        var result = new List<IActiveSelectionView>();
        if (feature.HasSurface())
        {
            var surface = feature.GetSurface();
            var value = surface.GetPoints();
            var pointRelations = surface.GetArcs();
            foreach (var edge in pointRelations)
            {
                var line = GeometryExtensions4.MakeValidRing(
                    new[]
                    {
                        value[edge.First],
                        value[edge.Second],
                    });

                var drawingItem = drawingFactory.CreateLine(
                    line,
                    false,
                    Colors.White,
                    LineThickness.Fine,
                    false);

                result.Add(drawingItem);
            }
        }

        return result;
    }

    Tuple<List<IVisibleElement>, IVisibleColorItem> FeatureLookup.CreateLayerShapes(
        LayerNode node)
    {
        // The material picked by GetOptionalIndex supplies the Color for both the area shapes and
        // the transparent dimension fill.
        var localMaterial = materialPalette.GetMaterial(
            node.GetOptionalIndex());

        List<ReadOnlyPointList> endPoints;
        ItemGroup fieldPath;
        if (node.HasSurface())
        {
            var outline = MeshExtensions.TraceOutline(node.GetSurface());
            // A missing outline leaves fieldPath and endPoints null. The Select below then treats a
            // null endPoints as empty.
            fieldPath = outline == null
                ? null
                : SurveyItemFactory.ToItemGroup(outline);
            // Rings are taken from the item group built out of the traced outline, and null rings
            // are dropped.
            endPoints = fieldPath == null
                ? null
                : SurveyItemFactory.GetRings(fieldPath)
                    .Where(x => x != null)
                    .ToList();
        }
        else
        {
            // Without a surface, the node's own outline is the only ring and also the source of
            // the item group.
            endPoints =
                new List<ReadOnlyPointList>() { node.GetOutline(), };
            fieldPath = SurveyItemFactory.ToItemGroup(node.GetOutline());
        }

        // 点位到画面对象的转换
        var pointDrawings =
             (endPoints ?? new List<ReadOnlyPointList>())
                 .Select(
                     t => drawingFactory.CreateArea(
                         GeometryExtensions5.ToClosedPolygon(t),
                         node.GetOffset(),
                         localMaterial.Color,
                         node.GetLineThickness(),
                         true,
                         node.IsVisible))
                 .Where(t => null != t)
                 .ToList();

        //转为半透明且与线条的颜色一致
        var material = localMaterial.Color;

        // The node's opacity is used only when the palette reports IsSelected; otherwise 0 is
        // passed to ToTransparent.
        var newColor =
            material.ToTransparent(
                materialPalette.IsSelected()
                     ? node.GetOpacity()
                     : (byte)0);

        // fieldPath can still be null here when no outline was traced, and it is passed to
        // CreateDimension as it is.
        var itemizedPolyline = drawingFactory.CreateDimension(
            fieldPath,
            newColor,
            node.IsVisible);

        // Item1 holds one area for each ring whose area was created, and Item2 holds the single
        // dimension item for the whole outline.
        return new Tuple<List<IVisibleElement>, IVisibleColorItem>(
            pointDrawings,
            itemizedPolyline);
    }

    /// <summary>
    /// The four FeatureLookup slope methods forward the item's Polyline3D, MeasurementType and
    /// SlopeMeasurementStyle with its own IsVisible. Lines and points are made selectable, and
    /// labels use AnnotationColor and AnnotationSize.
    /// </summary>
    List<IPlottedItem> FeatureLookup.CreateSlopePoints(
        AccountEvent item)
    {
        return BuildPoints(
            item.Polyline3D,
            item.MeasurementType,
            item.SlopeMeasurementStyle,
            item.IsVisible,
            true);
    }

    /// <summary>
    /// displayUnits may be null, in which case lengths stay in units and carry no unit suffix.
    /// </summary>
    List<ChildItem> FeatureLookup.CreateSlopeLengthLabels(
        AccountEvent item,
        MeasurementSystem.UnitSet units,
        MeasurementSystem.UnitSet? displayUnits)
    {
        return BuildLengthLabels(
            item.Polyline3D,
            item.MeasurementType,
            item.SlopeMeasurementStyle,
            item.AnnotationColor,
            item.AnnotationSize,
            item.IsVisible,
            units,
            displayUnits);
    }

    List<ChildItem> FeatureLookup.CreateSlopePercentLabels(
        AccountEvent item,
        MeasurementSystem.UnitSet units)
    {
        return BuildPercentLabels(
            item.Polyline3D,
            item.MeasurementType,
            item.SlopeMeasurementStyle,
            item.AnnotationColor,
            item.AnnotationSize,
            item.IsVisible,
            units);
    }

    List<IActiveSelectionView> FeatureLookup.CreateSlopeLines(
        AccountEvent item)
    {
        return BuildLines(
            item.Polyline3D,
            item.LineColor,
            item.MeasurementType,
            item.SlopeMeasurementStyle,
            item.IsVisible,
            true);
    }

    /// <summary>
    /// Builds the whole slope picture in a fixed order: profile and guide lines, style points,
    /// length labels, then percent labels. Everything is visible, and lines and points are not
    /// selectable. Lines use lineColor, and both label kinds use fontColor.
    /// </summary>
    IList<IFlagProvider2> ILabelBuilder.BuildSlopeDrawables(
        ItemList line,
        Color lineColor,
        Color fontColor,
        TextSize textSize,
        MeasurementKind kind,
        SlopeMeasurementStyle slopeStyle,
        MeasurementSystem.UnitSet units,
        MeasurementSystem.UnitSet? displayUnits)
    {
        var result = new List<IFlagProvider2>();

        result.AddRange(
            BuildLines(
                line,
                lineColor,
                kind,
                slopeStyle,
                true,
                false));

        result.AddRange(
            BuildPoints(
                line,
                kind,
                slopeStyle,
                true,
                false));

        result.AddRange(
            BuildLengthLabels(
                line,
                kind,
                slopeStyle,
                fontColor,
                textSize,
                true,
                units,
                displayUnits));

        result.AddRange(
            BuildPercentLabels(
                line,
                kind,
                slopeStyle,
                fontColor,
                textSize,
                true,
                units));

        return result;
    }

    /// <summary>
    /// Draws the profile segments in the given colour, then the height guide segments from
    /// BuildHeightPoints in a fixed colour, all at fine thickness. Profile lines therefore come
    /// before guides in the result.
    /// </summary>
    private List<IActiveSelectionView> BuildLines(
        ItemList line,
        Color color,
        MeasurementKind kind,
        SlopeMeasurementStyle slopeStyle,
        bool visible,
        bool selectable)
    {
        var measureLines = SlopeGeometry.BuildProfileSegments(
            line,
            kind,
            slopeStyle);

        var result = new List<IActiveSelectionView>();
        foreach (var segment in measureLines)
        {
            var drawing = drawingFactory.CreateLine(
                segment,
                visible,
                color,
                LineThickness.Fine,
                selectable);

            result.Add(drawing);
        }

        var measurementPoints = SlopeGeometry.BuildHeightPoints(
            line,
            kind);

        // The guide colour is fixed and ignores the color argument.
        var guideColor = Color.
            FromArgb(128, 255, 255, 255);

        foreach (var segment in measurementPoints)
        {
            var drawing = drawingFactory.CreateLine(
                segment,
                visible,
                guideColor,
                LineThickness.Fine,
                selectable);

            result.Add(drawing);
        }

        return result;
    }

    private List<IPlottedItem> BuildPoints(
        ItemList line,
        MeasurementKind kind,
        SlopeMeasurementStyle slopeStyle,
        bool visible,
        bool selectable)
    {
        // Every style point becomes a small white point symbol with the same options, differing
        // only in position.
        var stylePoints = SlopeGeometry.BuildStylePoints(
            line,
            kind,
            slopeStyle);

        var result = new List<IPlottedItem>();
        foreach (var point in stylePoints)
        {
            var drawing = drawingFactory.CreatePoint(
                point,
                visible,
                Colors.White,
                (ColorValue)2,
                PointSymbolSize.Small,
                selectable);

            result.Add(drawing);
        }

        return result;
    }

    private List<ChildItem> BuildLengthLabels(
        ItemList line,
        MeasurementKind kind,
        SlopeMeasurementStyle slopeStyle,
        Color color,
        TextSize textSize,
        bool visible,
        MeasurementSystem.UnitSet units,
        MeasurementSystem.UnitSet? displayUnits)
    {
        var result = new List<ChildItem>();
        // Each measurement tuple supplies the label position (Item1), the value (Item2) and the
        // two placement values (Item3, Item4) passed to CreateText.
        foreach (var measurement in SlopeGeometry.BuildMeasurements(
            line,
            kind,
            slopeStyle,
            units))
        {
            string text;
            // With displayUnits, the value is converted from units.LengthUnit to the display unit
            // and followed by that unit's abbreviation. Without it, the raw value is formatted the
            // same way but has no suffix.
            if (displayUnits.HasValue)
            {
                var converted = MeasurementSystemHelper.ConvertTo(
                    units.LengthUnit,
                    displayUnits.Value.LengthUnit,
                    measurement.Item2);

                var value = converted.ToString(
                    StringResolver.ResolveString(-1973035297));

                text = value +
                    MeasurementSystemHelper.Abbreviation(
                        displayUnits.Value.LengthUnit);
            }
            else
            {
                text =
                    measurement.Item2.ToString(
                        StringResolver.ResolveString(-1973035297));
            }

            var label = drawingFactory.CreateText(
                measurement.Item1,
                text,
                color,
                textSize,
                measurement.Item3,
                measurement.Item4,
                visible);

            result.Add(label);
        }

        return result;
    }

    private List<ChildItem> BuildPercentLabels(
        ItemList line,
        MeasurementKind kind,
        SlopeMeasurementStyle slopeStyle,
        Color color,
        TextSize textSize,
        bool visible,
        MeasurementSystem.UnitSet units)
    {
        var result = new List<ChildItem>();
        foreach (var measurement in SlopeGeometry.BuildLabelPoints(
            line,
            kind,
            slopeStyle,
            units))
        {
            // The formatted value is followed by a fixed resolved suffix. Every label is centred
            // and bottom-anchored instead of taking its placement from the measurement.
            var text = measurement.Item2.ToString(
                StringResolver.ResolveString(-1973035297)) +
                    StringResolver.ResolveString(-1973303957);

            var label = drawingFactory.CreateText(
                measurement.Item1,
                text,
                color,
                textSize,
                FontStyle.Center,
                ITextStyle.Bottom,
                visible);

            result.Add(label);
        }

        return result;
    }
}
