using System.Diagnostics.CodeAnalysis;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

[SuppressMessage("ReSharper", "InconsistentNaming")]
internal sealed class StyledFeature : StyledFeature2
{
    private readonly ListPair SOURCE;

    public StyledFeature(string pathName,
        int? srid,
        string name,
        CompoundCoordinateSystem coordinateSystem,
        Color? color,
        LineThickness? thickness,
        ListPair source)
        : base(pathName, srid, name, coordinateSystem, color, thickness)
    {
        SOURCE = source;
    }

    public ListPair GetSource()
    {
        return SOURCE;
    }

    /// <summary>
    /// Assumes the source holds at least one point.
    /// </summary>
    public override Point2D GetOrigin()
    {
        return GetSource().GetPoints()[0];
    }

    public override Rectangle2 GetGrid()
    {
        return GeometryExtensions.BoundsOf(GetSource().GetPoints());
    }

    protected override void ProcessCore(IFeatureVisitor visitor)
    {
        visitor.VisitRing(this);
    }
}
