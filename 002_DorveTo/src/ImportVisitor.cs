/*
 * Turns imported features into drawing items. Each supported Visit method looks up the feature's
 * layer by its description, then passes the title, EPSG code, geometry and color to a factory,
 * filling in default names and styles where values are missing. Point features go to the shape
 * factory, while 3D polylines become boundaries or lines and meshes become surfaces through the
 * item factory. Every item carries the event stream index read when the visitor was built. A
 * counter goes up by one each time a factory call returns null.
 */
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Resources.L10N.Biz;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed class ImportVisitor : IFeatureVisitor
{
    /// <summary>
    /// Maps a feature description to its layer number. A description with no entry makes the
    /// indexer throw KeyNotFoundException.
    /// </summary>
    private readonly IDictionary<string, int> layers;
    private readonly IItemFactory itemFactory;
    private readonly DefaultStyles defaultStyles;
    private readonly IShapeFactory shapeFactory;
    private readonly int streamIndex;
    private int importedCount;
    public ImportVisitor(IDictionary<string, int> layers, IShapeFactory shapeFactory, IItemFactory itemFactory, DefaultStyles defaultStyles, IEventStreamProvider eventStreamProvider)
    {
        this.layers = layers;
        this.itemFactory = itemFactory;
        this.defaultStyles = defaultStyles;
        this.shapeFactory = shapeFactory;
        SetImportedCount(0);
        // The index is read once here, so every item this visitor creates carries the same stream
        // index.
        this.streamIndex = eventStreamProvider.GetIndex();
    }
    public int GetImportedCount()
    {
        return importedCount;
    }
    private void SetImportedCount(int value)
    {
        importedCount = value;
    }
    /// <summary>
    /// Plain point items, polygon shapes and rings are rejected: visiting any of them throws
    /// InvalidOperationException.
    /// </summary>
    public override void VisitPoint(PointItem item)
    {
        throw new System.InvalidOperationException(StringResolver.ResolveString(-1973153756));
    }
    public override void VisitPointFeature(PointFeature feature)
    {
        var layer = layers[feature.GetDescription()];

        AddPoint(feature.GetTitle(), feature.GetEpsgCode(), feature.GetPosition(), feature.GetColor(), layer);
    }
    public override void VisitPolyline(PolygonShape shape)
    {
        throw new System.InvalidOperationException(StringResolver.ResolveString(-1973153372));
    }
    public override void VisitPolyline3D(Polyline3DFeature polyline)
    {
        var layer = layers[polyline.GetDescription()];

        AddPolyline(polyline.GetTitle(), polyline.GetEpsgCode(), polyline.GetPoints(), polyline.GetColor(), polyline.GetLineThickness(), layer);
    }
    public override void VisitRing(StyledFeature feature)
    {
        throw new System.InvalidOperationException(StringResolver.ResolveString(-1973153497));
    }
    public override void VisitMesh(MeshShape mesh)
    {
        var layer = layers[mesh.GetDescription()];

        // Create may return null. In that case the mesh is skipped and the counter does not
        // change.
        var surface = TriangulationMesh.Create(mesh.GetMesh());

        if (surface != null)
        {
            AddSurface(mesh.GetTitle(), mesh.GetEpsgCode(), surface, mesh.GetColor(), layer);
        }
    }
    private void AddPoint(string name, int? epsgCode, Vector32 position, Color? pointColor, int layer)
    {
        if (string.IsNullOrEmpty(name))
        {
            name = ImportExportResources.ImportedPoint_Descriptor;
        }
        // The counter moves only when CreatePoint returns null; a non-null result leaves it as it
        // was.
        if (shapeFactory.CreatePoint(position, layer, name, epsgCode, pointColor) == null)
        {
            var count = GetImportedCount();
            SetImportedCount(count + 1);
        }
    }
    private void AddPolyline(string name, int? epsgCode, List<Vector32> vertices, Color? lineColor, LineThickness? lineThickness, int layer)
    {
        // Missing color or thickness falls back to the default polyline style.
        var color = lineColor ?? defaultStyles.PolyLineColor;
        var thickness = lineThickness ?? defaultStyles.PolyLineThickness;

        // First and Last throw on an empty list. For example, vertices A, B, C, A count as closed
        // and go through BuildRing to a boundary, while A, B, C stays open and goes through
        // MakeValidRing to a line.
        if (vertices.First() == vertices.Last())
        {
            // Closed polyline -> treat as boundary
            var points = GeometryExtensions5.BuildRing(vertices);
            // A null from the ring builder means no item is created and the counter is not
            // touched; the open branch below follows the same rule.
            if (points != null)
            {
                if (string.IsNullOrEmpty(name))
                {
                    name = ImportExportResources.ImportedBoundary_Descriptor;
                }
                if (itemFactory.CreateExtendedLineStyle(name, epsgCode, layer, streamIndex, true, points, thickness, color, false, false, null, null) == null)
                {
                    var count = GetImportedCount();
                    SetImportedCount(count + 1);
                }
            }
        }
        else
        {
            var line = GeometryExtensions4.MakeValidRing(vertices);
            if (line != null)
            {
                if (string.IsNullOrEmpty(name))
                {
                    name = ImportExportResources.ImportedPolyLine_Descriptor;
                }
                if (itemFactory.CreateLineStyle(name, epsgCode, layer, streamIndex, true, line, thickness, color, false, null, null) == null)
                {
                    var count = GetImportedCount();
                    SetImportedCount(count + 1);
                }
            }
        }
    }
    private void AddSurface(string name, int? epsgCode, Surface2 surface, Color? surfaceColor, int layer)
    {
        // Only the color is passed through; line thickness is fixed at Fine for every imported
        // surface.
        var color = surfaceColor ?? defaultStyles.TinLineColor;

        if (string.IsNullOrEmpty(name))
        {
            name = ImportExportResources.ImportedSurface_Descriptor;
        }
        // The same color value fills two separate parameters of CreateTextStyle.
        if (itemFactory.CreateTextStyle(name, epsgCode, layer, streamIndex, true, surface, color, LineThickness.Fine, true, false, color, 1.0, false, null, null) == null)
        {
            var count = GetImportedCount();
            SetImportedCount(count + 1);
        }
    }
}
