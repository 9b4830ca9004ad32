using System.Linq;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.Drawing;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// A read surface: a triangle mesh with heights.
/// </summary>
internal sealed class MeshShape : StyledFeature2
{
    private readonly IndexedMesh mesh;

    public MeshShape(string name, int? index, string description, CompoundCoordinateSystem coordinateSystem, Color? color, LineThickness? lineThickness, IndexedMesh mesh)
        : base(name, index, description, coordinateSystem, color, lineThickness)
    {
        this.mesh = mesh;
    }

    public IndexedMesh GetMesh()
    {
        return mesh;
    }

    /// <summary>
    /// Assumes at least one vertex.
    /// </summary>
    public override Point2D GetOrigin()
    {
        return GeometryHelper.ToPoint2D(mesh.Vertices[0]);
    }

    public override Rectangle2 GetGrid()
    {
        return GeometryExtensions.Footprint(GeometryExtensions.BoundsOf(mesh.Vertices.ToList()));
    }

    protected override void ProcessCore(IFeatureVisitor visitor)
    {
        visitor.VisitMesh(this);
    }
}
