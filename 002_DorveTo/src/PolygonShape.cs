using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// A read line whose vertices have no height (2D); the import gives it heights from the surface.
/// </summary>
internal sealed class PolygonShape : StyledFeature2
{
    private readonly List<Point2D> vertices;

    public PolygonShape(string name, int? index, string description, CompoundCoordinateSystem coordinateSystem, Color? color, LineThickness? lineThickness, List<Point2D> vertices)
        : base(name, index, description, coordinateSystem, color, lineThickness)
    {
        this.vertices = vertices;
    }

    public List<Point2D> GetVertices()
    {
        return vertices;
    }

    /// <summary>
    /// Assumes at least one vertex.
    /// </summary>
    public override Point2D GetOrigin()
    {
        return vertices[0];
    }

    public override Rectangle2 GetGrid()
    {
        return GeometryExtensions.BoundsOf(vertices);
    }

    protected override void ProcessCore(IFeatureVisitor visitor)
    {
        visitor.VisitPolyline(this);
    }
}
