using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// A read line with a height at each vertex; equal first and last points make it closed.
/// </summary>
internal sealed class Polyline3DFeature : StyledFeature2
{
    private readonly List<Vector32> points;

    public Polyline3DFeature(string name, int? index, string description, CompoundCoordinateSystem coordinateSystem, Color? color, LineThickness? lineThickness, List<Vector32> points)
        : base(name, index, description, coordinateSystem, color, lineThickness)
    {
        this.points = points;
    }

    public List<Vector32> GetPoints()
    {
        return points;
    }

    /// <summary>
    /// Assumes at least one point.
    /// </summary>
    public override Point2D GetOrigin()
    {
        return GeometryHelper.ToPoint2D(points[0]);
    }

    public override Rectangle2 GetGrid()
    {
        return GeometryExtensions.Footprint(GeometryExtensions.BoundsOf(points));
    }

    protected override void ProcessCore(IFeatureVisitor visitor)
    {
        visitor.VisitPolyline3D(this);
    }
}
