/*
 * A styled coordinate-system feature fixed at one position, which it reports as its origin and as
 * a zero-size grid rectangle, and which sends visitors to their point-feature handler.
 */
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class PointFeature : StyledCoordinateSystem
{
    private readonly Vector32 position;

    public PointFeature(string name, int? number, string description, CompoundCoordinateSystem coordinateSystem, Color? color, PointSymbolSize? symbolSize, Vector32 position)
        : base(name, number, description, coordinateSystem, color, symbolSize)
    {
        this.position = position;
    }

    public Vector32 GetPosition()
    {
        return position;
    }

    public override Point2D GetOrigin()
    {
        return GeometryHelper.ToPoint2D(GetPosition());
    }

    /// <summary>
    /// Both corners use the same X and Y, so the rectangle has zero width and height; Z is not
    /// used.
    /// </summary>
    public override Rectangle2 GetGrid()
    {
        return new Rectangle2(GetPosition().X, GetPosition().Y, GetPosition().X, GetPosition().Y);
    }

    protected override void ProcessCore(IFeatureVisitor visitor)
    {
        visitor.VisitPointFeature(this);
    }
}
