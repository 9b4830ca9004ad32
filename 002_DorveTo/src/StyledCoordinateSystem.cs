/*
 * Extends the overlay item with an optional fill colour and an optional point symbol size. All
 * other constructor arguments go straight to the base constructor. Either style value may be null,
 * and its getter then returns null.
 */
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

internal abstract class StyledCoordinateSystem : CoordinateOverlayItem
{
    private readonly Color? fillColor;
    private readonly PointSymbolSize? pointSymbolSize;

    protected StyledCoordinateSystem(string name, int? sortIndex, string auxXmlFilePath, CompoundCoordinateSystem coordinateSystem, Color? fillColor, PointSymbolSize? pointSymbolSize) : base(name, sortIndex, auxXmlFilePath, coordinateSystem)
    {
        this.fillColor = fillColor;
        this.pointSymbolSize = pointSymbolSize;
    }

    public Color? GetColor()
    {
        return fillColor;
    }

    public PointSymbolSize? GetPointSymbolSize()
    {
        return pointSymbolSize;
    }
}
