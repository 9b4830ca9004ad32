/*
 * Holds several small support types and one drawing tool. ErrorEventArgs and
 * ConfigurationException carry an error and its code, UnitPreferences keeps a flag set updated
 * from native key events, and ModuleVersionAttribute tags a module with a number.
 * MeasurementLabelWriter is a ToolBase subclass whose overrides each draw one kind of element onto
 * a length surface built in its constructor. After drawing, each override places a formatted
 * measurement label only when the formatter returns non-empty text. The unit sets used for
 * formatting and label offsets are read from host on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using App.Views;

internal sealed class ErrorEventArgs : EventArgs
{
    private System.Exception exception;

    public ErrorEventArgs(System.Exception exception)
    {
        SetException(exception);
    }

    public System.Exception Exception()
    {
        return exception;
    }

    private void SetException(System.Exception value)
    {
        exception = value;
    }
}

internal sealed class ConfigurationException : System.Exception
{
    private readonly ErrorCode code;

    public ConfigurationException(ErrorCode code, string message)
        : base(message)
    {
        this.code = code;
    }

    /// <summary>
    /// Casts the integer directly to ErrorCode, so any value is stored as given, including one with
    /// no named ErrorCode member.
    /// </summary>
    internal ConfigurationException(int code, string message)
        : base(message)
    {
        this.code = (ErrorCode)code;
    }

    public ErrorCode Code()
    {
        return code;
    }
}

internal sealed class UnitPreferences : IReader
{
    private FlagSet flags;

    public UnitPreferences()
    {
        // A new instance starts with its flag set marked dirty.
        flags.SetDirty(true);
    }

    /// <summary>
    /// Only the low byte of Style decides pressed versus released. Keys that map to the default
    /// KeyCode are ignored rather than written into the flag set.
    /// </summary>
    internal void ApplyFlag(NativeSurfaceInfo2 info)
    {
        bool pressed = (byte)info.Style != 0;
        ItemIdList id = info.Extra.Items;
        KeyCode code = KeyMapper.MapKey(id);
        if (code != default(KeyCode))
        {
            flags[code] = pressed;
        }
    }

    public FlagSet GetPoint()
    {
        return flags;
    }

    /// <summary>
    /// Only index 0 has a flag set, and every other index, negative ones included, gets the default
    /// FlagSet.
    /// </summary>
    public FlagSet GetPoint(int index)
    {
        if (index == 0)
        {
            return flags;
        }

        return default(FlagSet);
    }

    /// <summary>
    /// Returns the same resolved string whatever the index.
    /// </summary>
    public string GetLabel(int index)
    {
        return StringResolver.ResolveString(-1973085505);
    }
}

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[ModuleMarker]
internal sealed class ModuleVersionAttribute : Attribute
{
    public readonly int Version;

    public ModuleVersionAttribute(int version)
    {
        Version = version;
    }
}

internal sealed class MeasurementLabelWriter : ToolBase
{
    private readonly IEventStreamProvider eventStream;
    private readonly IDrawingSurface surface;

    public MeasurementLabelWriter(DxfSurveyExport project, IUnitSettings2 units, IUnitConverter2 converter, IEventStreamProvider eventStream, IToastPresenter toasts)
        : base(project, units, toasts)
    {
        this.eventStream = eventStream;
        // The length unit is read once here, so the surface keeps the unit that was current at
        // construction. Labels placed later use host.GetUnitSetOrDefault() and can follow a newer
        // unit.
        UnitSet unitSet = units.GetUnitSetOrDefault();
        surface = converter.GetLengthSetter(unitSet.LengthUnit);
    }

    private DxfSurveyExport GetProject()
    {
        // Throws InvalidCastException if GetContext returns anything other than a DxfSurveyExport.
        return (DxfSurveyExport)GetContext();
    }

    protected override void OnExecute()
    {
        surface.DrawLabel(GetProject().GetFilePath());
    }

    protected override void ApplyHwx(PointElement point, string layer)
    {
        Vector32 position = point.GetLocation();
        surface.DrawKflMarker(position, point.GetSymbolColor(), layer);
        string text = PositionHelper.FormatReading(point, host.GetUnitSet2(), host.GetUnitSet());
        if (!string.IsNullOrEmpty(text))
        {
            // Lifts the label above the marker by an offset that depends on the current default
            // length unit.
            Vector32 labelPosition = PositionHelper.RaisePosition(point.GetLocation(), host.GetUnitSetOrDefault().LengthUnit);
            surface.DrawKflLabel(text, labelPosition, layer);
        }
    }

    protected override void ApplyEvu(IStyledItem item, string layer)
    {
        ItemList path = item.GetStyle();
        surface.DrawHpuLine(path, item.GetColor(), item.Width, layer, false);
        string text = PositionHelper.FormatRouteLength(item);
        if (!string.IsNullOrEmpty(text))
        {
            Vector32 labelPosition = PositionHelper.GetElevatedPosition(item, host.GetUnitSetOrDefault().LengthUnit);
            surface.DrawKflLabel(text, labelPosition, layer);
        }
    }

    protected override void ApplyFjp(IStrokeStyleProvider area, string layer)
    {
        // Draws the area closed (last argument true) as a ring built from the stroke vertices. Its
        // label sits at a midpoint computed from the bounding envelope of those vertices.
        ItemList ring = GeometryExtensions5.ToClosedRing(area.GetStrokeStyle());
        surface.DrawHpuLine(ring, area.GetStrokeColor(), area.Width, layer, true);
        string text = PositionHelper.FormatArea(area, host.GetUnitSet2(), host.GetUnitSet(), false);
        if (!string.IsNullOrEmpty(text))
        {
            Envelope bounds = GeometryExtensions.BoundsOf((IReadOnlyList<Vector32>)area.GetStrokeStyle());
            Vector32 labelPosition = PositionHelper.ComputeMidpoint(bounds, null, host.GetUnitSetOrDefault().LengthUnit);
            surface.DrawKflLabel(text, labelPosition, layer);
        }
    }

    protected override void ApplyHxa(HighlightFeature feature, string layer)
    {
        // The label goes at the center of the outline's bounding box and is drawn before the
        // outline. The outline is then drawn in yellow at normal thickness whatever the feature's
        // own colours are, and even when there is no label.
        string text = PositionHelper.FormatVolume(feature, host.GetUnitSet2(), host.GetUnitSet(), false, eventStream.GetIndex());
        if (!string.IsNullOrEmpty(text))
        {
            Point2D center = GeometryExtensions.BoundsOf(GeometryExtensions5.ToPointList(feature.GetOutline())).GetCenter();
            surface.DrawFtpLabel(text, center, layer);
        }

        surface.DrawKiwLine(GeometryExtensions5.ToClosedPolygon(feature.GetOutline()), DorveTo.Core.Common.Toolkit.Color.Colors.Yellow, LineThickness.Normal, layer, true);
    }

    protected override void ApplyImw(IPointSymbol symbol, string layer)
    {
        // Each position in the symbol gets its own marker. A position whose formatted text is
        // empty still gets the marker but skips the label.
        foreach (Vector32 position in symbol.GetLayers())
        {
            surface.DrawKflMarker(position, symbol.GetColor(), layer);
            string text = PositionHelper.FormatLocation(LabelHelper.GetDisplayName(symbol), symbol.IsActive(), symbol.IsOutlined(), symbol.IsFilled(), position, host.GetUnitSet2(), host.GetUnitSet());
            if (string.IsNullOrEmpty(text))
            {
                continue;
            }

            UnitSet unitSet = host.GetUnitSetOrDefault();
            Vector32 labelPosition = PositionHelper.RaisePosition(position, unitSet.LengthUnit);
            surface.DrawKflLabel(text, labelPosition, layer);
        }
    }

    protected override void ApplyJra(IMarkerStyle style, string layer)
    {
        // With ShowSurfaceTin the full triangulation edges are drawn. Otherwise only the traced
        // outer boundary and each hole ring are drawn, all as closed lines.
        if (style.ShowSurfaceTin)
        {
            List<Vector32> vertices = style.Tin.GetPoints().ToList();
            surface.DrawPolyline(vertices, style.Tin.GetLines(), style.TinLineColor, LineThickness.Normal, layer);
        }
        else
        {
            ElementGroup outline = MeshExtensions.TraceOutline(style.Tin);
            ItemList boundary = GeometryExtensions5.ToClosedRing(outline.GetLeader());
            surface.DrawHpuLine(boundary, style.TinLineColor, style.TinLineThickness, layer, true);
            foreach (ItemSequence hole in outline.GetMembers())
            {
                ItemList ring = GeometryExtensions5.ToClosedRing(hole);
                surface.DrawHpuLine(ring, style.TinLineColor, style.TinLineThickness, layer, true);
            }
        }

        if (style.ShowSurfaceContours)
        {
            foreach (IGrouping<double, ItemList> level in MeshExtensions.ContourGroups(style.Tin, style.ContourInterval))
            {
                // Every fifth contour is drawn thick: a level counts as major when its remainder
                // against five intervals is within 0.0001 of zero. With an interval of 0.5, level
                // 2.5 gives 2.5 % 2.5 = 0 and is thick, while 3.0 gives 0.5 and stays normal.
                // Math.Abs handles negative levels, whose remainder comes out negative.
                LineThickness thickness = Math.Abs(level.Key % (style.ContourInterval * 5d)) < 0.0001 ? LineThickness.Thick : LineThickness.Normal;
                foreach (ItemList line in level)
                {
                    surface.DrawHpuLine(line, style.ContourLineColor, thickness, layer, false);
                }
            }
        }
    }
}
