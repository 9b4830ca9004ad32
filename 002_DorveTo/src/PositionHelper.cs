/*
 * Computes anchor positions and builds multi-line label text for map items. Position methods pick
 * a point (a midpoint, centroid or envelope centre) and lift its elevation by three meters
 * converted into the requested length unit, adding a value sampled from an IMeasurementSource when
 * one is used. Text methods join an optional display name with measured values, each on its own
 * line. They convert values only when both source and target unit sets are given, and append a
 * unit abbreviation only when a target set is given. Every number goes through FormatNumber, so
 * the target set's NumberFormat controls how digits appear.
 */
using System;

internal static class PositionHelper
{
    /// <summary>
    /// Keeps X and Y and adds to Z the value ConvertTo returns for 3 with Meter as the source unit
    /// and unit as the target.
    /// </summary>
    public static Vector32 RaisePosition(Vector32 position, DorveTo.Core.Common.Domain.MeasurementSystem.LengthUnit unit)
    {
        double offset = DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(DorveTo.Core.Common.Domain.MeasurementSystem.LengthUnit.Meter, unit, 3);
        return new Vector32(position.X, position.Y, position.Z + offset);
    }

    /// <summary>
    /// Anchors on the point halfway along the item's style geometry; when GetPointAtFraction throws
    /// InvalidOperationException, the last point of the style is used instead, and the same
    /// three-meter offset is added to its Z.
    /// </summary>
    public static Vector32 GetElevatedPosition(IStyledItem item, DorveTo.Core.Common.Domain.MeasurementSystem.LengthUnit unit)
    {
        Vector32 point;
        try
        {
            point = GeometryExtensions4.GetPointAtFraction(item.GetStyle(), 0.5);
        }
        catch (InvalidOperationException)
        {
            point = item.GetStyle()[item.GetStyle().Count - 1];
        }

        double offset = DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(DorveTo.Core.Common.Domain.MeasurementSystem.LengthUnit.Meter, unit, 3);
        return new Vector32(point.X, point.Y, point.Z + offset);
    }

    /// <summary>
    /// Uses the 2D centroid of points, samples source there and places the result at that sample
    /// plus the three-meter offset, so the returned Z comes from source rather than from the points
    /// themselves.
    /// </summary>
    public static Vector32 ComputeRouteLocation(ReadOnlyPointList points, IMeasurementSource source, DorveTo.Core.Common.Domain.MeasurementSystem.LengthUnit unit)
    {
        double offset = DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(DorveTo.Core.Common.Domain.MeasurementSystem.LengthUnit.Meter, unit, 3);
        Point2D centroid = GeometryExtensions5.GetCentroid(points);
        double elevation = offset + source.ComputeValue(centroid);
        return GeometryHelper.ToVector(centroid, elevation);
    }

    /// <summary>
    /// Works like ComputeRouteLocation, but samples source at the point halfway along frames
    /// instead of at a centroid.
    /// </summary>
    public static Vector32 ComputeSegmentLocation(ReadOnlyFrameList frames, IMeasurementSource source, DorveTo.Core.Common.Domain.MeasurementSystem.LengthUnit unit)
    {
        double offset = DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(DorveTo.Core.Common.Domain.MeasurementSystem.LengthUnit.Meter, unit, 3);
        Point2D midpoint = GeometryExtensions4.GetPointAtFraction(frames, 0.5);
        double elevation = offset + source.ComputeValue(midpoint);
        return GeometryHelper.ToVector(midpoint, elevation);
    }

    public static Vector32 ComputeMidpoint(Envelope envelope, IMeasurementSource source, DorveTo.Core.Common.Domain.MeasurementSystem.LengthUnit unit)
    {
        double offset = DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(DorveTo.Core.Common.Domain.MeasurementSystem.LengthUnit.Meter, unit, 3);
        // Centres X and Y on the envelope; for example MinX 0 and MaxX 10 give centerX 5.
        double centerX = (envelope.GetMinX() + envelope.GetMaxX()) * 0.5;
        double centerY = (envelope.GetMinY() + envelope.GetMaxY()) * 0.5;
        // A null source is allowed: then the envelope's own mid Z plus the offset is used (MinZ 2
        // and MaxZ 6 give 4 before the offset); otherwise source.ComputeRangeValue at the centre
        // takes its place.
        double elevation = (source != null) ? offset + source.ComputeRangeValue(centerX, centerY) : offset + (envelope.GetMinZ() + envelope.GetMaxZ()) * 0.5;
        return new Vector32(centerX, centerY, elevation);
    }

    /// <summary>
    /// Returns the item's display name only while it is active; an inactive item yields an empty
    /// string, not null.
    /// </summary>
    public static string FormatRouteLength(IStyledItem item)
    {
        return item.IsActive() ? LabelHelper.GetDisplayName(item) : string.Empty;
    }

    /// <summary>
    /// Applies the same active-only rule as FormatRouteLength, here to a layer.
    /// </summary>
    public static string FormatLength(IStyledLayer layer)
    {
        return layer.IsActive() ? LabelHelper.GetDisplayName(layer) : string.Empty;
    }

    /// <summary>
    /// Builds up to three parts in order: the display name if the point is active, a two-line X/Y
    /// block if XY annotation is on, and an elevation line if elevation annotation is on. hasText
    /// records whether anything precedes a part, so a newline goes only between parts and never
    /// leads; with every flag off the result is empty.
    /// </summary>
    public static string FormatReading(PointElement point, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? sourceUnits, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? targetUnits)
    {
        string text = string.Empty;
        bool hasText = false;
        bool coordinatesShown = false;
        if (point.IsActive())
        {
            text += LabelHelper.GetDisplayName(point);
            hasText = true;
        }

        if (point.GetShowXyAnnotation())
        {
            coordinatesShown = true;
            string abbreviation = null;
            // Without a target unit set the suffix is empty, so the values print bare.
            if (targetUnits.HasValue)
            {
                DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet units = targetUnits.Value;
                abbreviation = DorveTo.Core.Common.Facade.MeasurementSystemHelper.Abbreviation(units.LengthUnit);
            }
            else
            {
                abbreviation = string.Empty;
            }

            string unitSuffix = abbreviation;
            // Conversion needs both unit sets; if either is missing, the raw location coordinate
            // is formatted unchanged.
            double x = (sourceUnits.HasValue && targetUnits.HasValue) ? DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(sourceUnits.Value.LengthUnit, targetUnits.Value.LengthUnit, point.GetLocation().X) : point.GetLocation().X;
            double y = (sourceUnits.HasValue && targetUnits.HasValue) ? DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(sourceUnits.Value.LengthUnit, targetUnits.Value.LengthUnit, point.GetLocation().Y) : point.GetLocation().Y;
            string xText = FormatNumber(x, targetUnits) + unitSuffix;
            string yText = FormatNumber(y, targetUnits) + unitSuffix;
            // X and Y go on separate lines, each after its own resolved prefix string.
            string coordinates = StringResolver.ResolveString(-1973094160) + xText + System.Environment.NewLine + StringResolver.ResolveString(-1973094266) + yText;
            if (hasText)
            {
                text += System.Environment.NewLine;
            }

            text += coordinates;
            hasText = true;
        }

        if (point.GetShowElevationAnnotation())
        {
            double z = (sourceUnits.HasValue && targetUnits.HasValue) ? DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(sourceUnits.Value.LengthUnit, targetUnits.Value.LengthUnit, point.GetLocation().Z) : point.GetLocation().Z;
            string zSuffix = targetUnits.HasValue ? DorveTo.Core.Common.Facade.MeasurementSystemHelper.Abbreviation(targetUnits.Value.LengthUnit) : string.Empty;
            string zText = FormatNumber(z, targetUnits) + zSuffix;
            // The resolved prefix is added only when the X/Y block is also present; a lone
            // elevation prints as just the number and its suffix.
            string elevation = coordinatesShown ? StringResolver.ResolveString(-1973094260) + zText : zText;
            if (hasText)
            {
                text += System.Environment.NewLine;
            }

            text += elevation;
        }

        return text;
    }

    /// <summary>
    /// Follows the same layout rules as FormatReading, but the label, the three visibility flags
    /// and the location are passed in directly instead of being read from a PointElement.
    /// </summary>
    public static string FormatLocation(string label, bool showLabel, bool showCoordinates, bool showElevation, Vector32 location, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? sourceUnits, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? targetUnits)
    {
        // Captured before the branches so the elevation part knows whether the X/Y block was
        // emitted.
        bool coordinatesShown = showCoordinates;
        string text = string.Empty;
        bool hasText = false;
        if (showLabel)
        {
            text += label;
            hasText = true;
        }

        if (showCoordinates)
        {
            string abbreviation;
            if (targetUnits.HasValue)
            {
                DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet units = targetUnits.Value;
                abbreviation = DorveTo.Core.Common.Facade.MeasurementSystemHelper.Abbreviation(units.LengthUnit);
            }
            else
            {
                abbreviation = string.Empty;
            }

            string unitSuffix = abbreviation;
            double x = (sourceUnits.HasValue && targetUnits.HasValue) ? DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(sourceUnits.Value.LengthUnit, targetUnits.Value.LengthUnit, location.X) : location.X;
            double y = (sourceUnits.HasValue && targetUnits.HasValue) ? DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(sourceUnits.Value.LengthUnit, targetUnits.Value.LengthUnit, location.Y) : location.Y;
            string xText = FormatNumber(x, targetUnits) + unitSuffix;
            string yText = FormatNumber(y, targetUnits) + unitSuffix;
            string coordinates = StringResolver.ResolveString(-1973094160) + xText + System.Environment.NewLine + StringResolver.ResolveString(-1973094266) + yText;
            if (hasText)
            {
                text += System.Environment.NewLine;
            }

            text += coordinates;
            hasText = true;
        }

        if (showElevation)
        {
            double z = (sourceUnits.HasValue && targetUnits.HasValue) ? DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(sourceUnits.Value.LengthUnit, targetUnits.Value.LengthUnit, location.Z) : location.Z;
            string zSuffix = targetUnits.HasValue ? DorveTo.Core.Common.Facade.MeasurementSystemHelper.Abbreviation(targetUnits.Value.LengthUnit) : string.Empty;
            string zText = FormatNumber(z, targetUnits) + zSuffix;
            string elevation = coordinatesShown ? StringResolver.ResolveString(-1973094260) + zText : zText;
            if (hasText)
            {
                text += System.Environment.NewLine;
            }

            text += elevation;
        }

        return text;
    }

    /// <summary>
    /// Applies the same active-only display-name rule, here to a marker.
    /// </summary>
    public static string FormatHeading(IMarkerStyle marker)
    {
        return marker.IsActive() ? LabelHelper.GetDisplayName(marker) : string.Empty;
    }

    /// <summary>
    /// Joins the active provider's display name with the area of its stroke style geometry, turned
    /// into a polygon. The area is converted between the sets' AreaUnit values only when both unit
    /// sets exist.
    /// </summary>
    public static string FormatArea(IStrokeStyleProvider provider, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? sourceUnits, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? targetUnits, bool useAreaUnit)
    {
        string text = string.Empty;
        bool hasText = false;
        if (provider.IsActive())
        {
            text += LabelHelper.GetDisplayName(provider);
            hasText = true;
        }

        if (provider.IsStrokeEnabled())
        {
            double area = GeometryExtensions5.ComputeArea(GeometryExtensions5.ToPolygon(provider.GetStrokeStyle()));
            double convertedArea = (sourceUnits.HasValue && targetUnits.HasValue) ? DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(sourceUnits.Value.AreaUnit, targetUnits.Value.AreaUnit, area) : area;
            string abbreviation = null;
            if (targetUnits.HasValue)
            {
                DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet units = targetUnits.Value;
                abbreviation = DorveTo.Core.Common.Facade.MeasurementSystemHelper.Abbreviation(units.AreaUnit);
            }
            else
            {
                abbreviation = string.Empty;
            }

            string unitSuffix = abbreviation;
            // With useAreaUnit false, the area abbreviation is replaced by the length abbreviation
            // followed by a resolved suffix string; without a target set the suffix stays empty
            // either way.
            if (!useAreaUnit && targetUnits.HasValue)
            {
                DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet lengthUnits = targetUnits.Value;
                unitSuffix = DorveTo.Core.Common.Facade.MeasurementSystemHelper.Abbreviation(lengthUnits.LengthUnit) + StringResolver.ResolveString(-1973048277);
            }

            string areaText = FormatNumber(convertedArea, targetUnits) + unitSuffix;
            if (hasText)
            {
                text += System.Environment.NewLine;
            }

            text += areaText;
        }

        return text;
    }

    /// <summary>
    /// Looks up this feature's record at gridIndex and hands the flags, name and record to
    /// BuildVolumeText; a null record yields the name alone or empty text.
    /// </summary>
    public static string FormatVolume(HighlightFeature feature, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? sourceUnits, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? targetUnits, bool useVolumeUnit, int gridIndex)
    {
        MeasurementRecord2 record = GridFilterFactory.FindRecord(feature, gridIndex);
        return BuildVolumeText(feature.IsActive(), feature.ShowsVolume(), LabelHelper.GetDisplayName(feature), record, sourceUnits, targetUnits, useVolumeUnit);
    }

    public static string FormatVolumeSnapshot(IScopedItem item, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? sourceUnits, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? targetUnits, bool useVolumeUnit, int gridIndex)
    {
        MeasurementRecord2 record = GridFilterFactory.FindRecord(item, gridIndex);
        if (record != null)
        {
            // Rebuilds the record from the found one's accessors, passing GetY() third and GetX()
            // fourth; BuildVolumeText then reads GetX() - GetY() from this new instance, not from
            // the found record.
            record = new MeasurementRecord2(record.GetFirstIndex(), record.GetSecondIndex(), record.GetY(), record.GetX(), record.GetHeight(), record.GetDepth(), record.GetZ(), record.GetWidth(), record.IsDirty, record.GetKey());
        }

        return BuildVolumeText(item.IsActive(), item.ShowsVolume(), LabelHelper.GetDisplayName(item), record, sourceUnits, targetUnits, useVolumeUnit);
    }

    /// <summary>
    /// Shared by both volume formatters. The value is the record's X minus its Y: for example X 120
    /// and Y 20 give 100 before unit conversion. The volume line needs showVolume and a non-null
    /// record, and a newline comes before it only when a label was written.
    /// </summary>
    public static string BuildVolumeText(bool showLabel, bool showVolume, string label, MeasurementRecord2 record, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? sourceUnits, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? targetUnits, bool useVolumeUnit)
    {
        string text = string.Empty;
        bool hasText = false;
        if (showLabel)
        {
            text += label;
            hasText = true;
        }

        if (showVolume && record != null)
        {
            double volume = record.GetX() - record.GetY();
            double convertedVolume = (sourceUnits.HasValue && targetUnits.HasValue) ? DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(sourceUnits.Value.VolumeUnit, targetUnits.Value.VolumeUnit, volume) : volume;
            string unitSuffix = targetUnits.HasValue ? DorveTo.Core.Common.Facade.MeasurementSystemHelper.Abbreviation(targetUnits.Value.VolumeUnit) : string.Empty;
            // When useVolumeUnit is false, the volume abbreviation is swapped for the length
            // abbreviation plus a resolved suffix, but only if a target set exists.
            if (!useVolumeUnit && targetUnits.HasValue)
            {
                DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet lengthUnits = targetUnits.Value;
                unitSuffix = DorveTo.Core.Common.Facade.MeasurementSystemHelper.Abbreviation(lengthUnits.LengthUnit) + StringResolver.ResolveString(-1973048269);
            }

            string volumeText = FormatNumber(convertedVolume, targetUnits) + unitSuffix;
            if (hasText)
            {
                text += System.Environment.NewLine;
            }

            text += volumeText;
        }

        return text;
    }

    /// <summary>
    /// Uses the target set's NumberFormat when a set is given and its format is non-null, otherwise
    /// a resolved default format; double.ToString with a format follows the current culture, so
    /// separators can differ between machines.
    /// </summary>
    private static string FormatNumber(double value, DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet? units)
    {
        string numberFormat = units.HasValue ? units.GetValueOrDefault().NumberFormat : null;
        string format = numberFormat ?? StringResolver.ResolveString(-1973035297);
        string result = value.ToString(format);
        return result;
    }
}
