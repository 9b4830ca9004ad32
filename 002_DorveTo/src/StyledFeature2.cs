/*
 * Adds an optional color and line thickness to a coordinate overlay item; both are fixed at
 * construction, either may be null, and they are returned through getters.
 */
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal abstract class StyledFeature2 : CoordinateOverlayItem
{
    private readonly Color? color;
    private readonly LineThickness? lineThickness;

    /// <summary>
    /// Name, index, description and coordinate system go to the base class; only the two style
    /// values are kept here.
    /// </summary>
    protected StyledFeature2(string name, int? index, string description, CompoundCoordinateSystem coordinateSystem, Color? color, LineThickness? lineThickness)
        : base(name, index, description, coordinateSystem)
    {
        this.color = color;
        this.lineThickness = lineThickness;
    }

    public Color? GetColor()
    {
        return color;
    }

    public LineThickness? GetLineThickness()
    {
        return lineThickness;
    }
}
