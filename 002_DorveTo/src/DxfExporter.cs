/*
 * Builds a netDxf document from drawing calls and saves it as a DXF file. Each Draw method turns
 * its geometry into a DXF entity, puts it on a layer found by group name, adds it to the shared
 * document and records its coordinates. DrawLabel is the final step. It takes the bounds of every
 * recorded 2D and 3D point, aims the viewport at their centre and writes the document to the path.
 * Calling it before any Draw method throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using netDxf;
using netDxf.Entities;
using netDxf.Header;
using netDxf.Tables;
using netDxf.Units;

using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class DxfExporter : IDrawingSurface
{
    /// <summary>
    /// The unit only sets the document's InsUnits header. Coordinates are written as given, without
    /// scaling.
    /// </summary>
    public DxfExporter(DxfVersion dxfVersion, LengthUnit lengthUnit)
    {
        document = new DxfDocument(dxfVersion);
        switch (lengthUnit)
        {
            case LengthUnit.USSurveyFoot:
                document.DrawingVariables.InsUnits = DrawingUnits.USSurveyFeet;
                break;
            case LengthUnit.Foot:
                document.DrawingVariables.InsUnits = DrawingUnits.Feet;
                break;
            case LengthUnit.Meter:
                document.DrawingVariables.InsUnits = DrawingUnits.Meters;
                break;
            // Only US survey feet, feet and meters are supported, so any other unit fails here,
            // before any drawing starts.
            default: throw new ArgumentOutOfRangeException(nameof(lengthUnit), lengthUnit, null);
        }
        layers = new Dictionary<string, Layer>();
    }

    void IDrawingSurface.DrawLabel(string filePath)
    {
        var bounds = GetBounds();
        if (bounds == null)
        {
            throw new InvalidOperationException($"Can not save DXF file. No vertices/points were added {nameof(filePath)} {filePath}.");
        }

        // The view looks straight down the Z axis at the centre of the bounds. Its height is the
        // larger of width and height, so for bounds 10 wide and 4 high the height is 10 and both
        // sides fit.
        document.Viewport.ViewTarget = new Vector3(bounds.GetCenter().X, bounds.GetCenter().Y, bounds.GetCenter().Z);
        document.Viewport.ViewDirection = new Vector3(0.0, 0.0, 1.0);
        document.Viewport.ViewHeight = Math.Max(bounds.GetWidth(), bounds.GetHeight());
        document.Save(filePath);
    }

    void IDrawingSurface.DrawKflLabel(string text, Vector32 point, string groupName)
    {
        points3D.Add(point);
        // Only the platform's own newline sequence is removed, and lines are joined with no space,
        // so "A\nB" written on Windows keeps its lone "\n".
        text = text.Replace(Environment.NewLine, "");
        // Text height is fixed at 0.5 drawing units for every label.
        var textEntity = new Text(text, new Vector3(point.X, point.Y, point.Z), 0.5);
        textEntity.Layer = GetOrCreateLayer(groupName);
        document.AddEntity(textEntity);
    }

    void IDrawingSurface.DrawFtpLabel(string text, Point2D point, string groupName)
    {
        points2D.Add(point);
        text = text.Replace(Environment.NewLine, "");
        var textEntity = new Text(text, new Vector2(point.X, point.Y), 0.5);
        textEntity.Layer = GetOrCreateLayer(groupName);
        document.AddEntity(textEntity);
    }

    void IDrawingSurface.DrawKflMarker(Vector32 point, Color color, string groupName)
    {
        points3D.Add(point);
        var pointEntity = new netDxf.Entities.Point(point.X, point.Y, point.Z);
        pointEntity.Color = new AciColor(color.Red, color.Green, color.Blue);
        pointEntity.Layer = GetOrCreateLayer(groupName);
        document.AddEntity(pointEntity);
    }

    void IDrawingSurface.DrawHpuLine(ItemList points, Color color, LineThickness lineThickness, string groupName,
        bool isClosed)
    {
        points3D.AddRange(points);
        var polyline = new Polyline(points.Select(l => new PolylineVertex(l.X, l.Y, l.Z)).ToList(), isClosed);
        polyline.Color = new AciColor(color.Red, color.Green, color.Blue);
        polyline.Lineweight = ModelMappings.ToLineweight(lineThickness);
        polyline.Layer = GetOrCreateLayer(groupName);
        document.AddEntity(polyline);
    }

    void IDrawingSurface.DrawKiwLine(ReadOnlyFrameList points, Color color, LineThickness lineThickness, string groupName,
        bool isClosed)
    {
        points2D.AddRange(points);
        var lwPolyline = new LwPolyline(points.Select(l => new LwPolylineVertex(l.X, l.Y)).ToList(), isClosed);
        lwPolyline.Color = new AciColor(color.Red, color.Green, color.Blue);
        lwPolyline.Lineweight = ModelMappings.ToLineweight(lineThickness);
        lwPolyline.Layer = GetOrCreateLayer(groupName);
        document.AddEntity(lwPolyline);
    }

    void IDrawingSurface.DrawMdeShape(ItemSequence vertices, Color color, LineThickness lineThickness, string groupName)
    {
        // Vertices are recorded for the view bounds before the count check, so a shape that is
        // skipped still widens the bounds.
        points3D.AddRange(vertices);

        var vertexList = vertices.ToList();
        if (vertexList.Count != 3)
        {
            return;
        }

        var first = new Vector3(vertexList[0].X, vertexList[0].Y, vertexList[0].Z);
        var second = new Vector3(vertexList[1].X, vertexList[1].Y, vertexList[1].Z);
        var third = new Vector3(vertexList[2].X, vertexList[2].Y, vertexList[2].Z);
        // Repeating the first vertex as the fourth corner makes the four-corner DXF face a
        // triangle.
        var fourth = new Vector3(vertexList[0].X, vertexList[0].Y, vertexList[0].Z);

        var face = new Face3d(first, second, third, fourth);
        face.Color = ModelMappings.ToAciColor(color);
        face.Lineweight = ModelMappings.ToLineweight(lineThickness);
        face.Layer = GetOrCreateLayer(groupName);
        document.AddEntity(face);
    }

    void IDrawingSurface.DrawPolyline(IReadOnlyList<Vector32> vertices, IReadOnlyList<LineRecord> faces, Color color,
        LineThickness lineThickness, string groupName)
    {
        points3D.AddRange(vertices);
        // Each face record becomes a three-index array into the vertex list, so the mesh is made
        // only of triangles.
        var mesh = new Mesh(vertices.Select(l => ModelMappings.ToVector3(l)).ToList(), faces.Select(f =>
        {
            int[] vertexIndexArray = new int[3];
            vertexIndexArray[0] = f.VertexAIndex;
            vertexIndexArray[1] = f.VertexBIndex;
            vertexIndexArray[2] = f.VertexCIndex;
            return vertexIndexArray;
        }).ToList());
        mesh.Color = ModelMappings.ToAciColor(color);
        mesh.Lineweight = ModelMappings.ToLineweight(lineThickness);
        mesh.Layer = GetOrCreateLayer(groupName);
        document.AddEntity(mesh);
    }

    /// <summary>
    /// Layers are cached by their cleaned name, so "a/b" and "a:b" share the layer "a_b". Each name
    /// gets one Layer object.
    /// </summary>
    private Layer GetOrCreateLayer(string name)
    {
        string legalName = ToLegalLayerName(name);
        if (!layers.ContainsKey(legalName))
        {
            var layer = new Layer(legalName);
            layers.Add(legalName, layer);
            return layer;
        }

        return layers[legalName];
    }

    private Envelope GetBounds()
    {
        // 2D points have no height, so when 3D points exist they are placed at the Z of the 3D
        // centre. This keeps them from stretching the depth of the bounds.
        if (points3D.Any())
        {
            var bounds = GeometryExtensions.BoundsOf(points3D);
            if (points2D.Any())
            {
                double z = bounds.GetCenter().Z;
                var planarBounds = GeometryExtensions.BoundsOf(points2D.Select(pf => GeometryHelper.ToVector(pf, z)).ToList());
                bounds = GeometryExtensions.UnionWith(bounds, new[] { planarBounds });
            }

            return bounds;
        }

        // Returns null only when nothing was drawn. DrawLabel relies on this to refuse to save.
        return points2D.Any() ? GeometryExtensions.BoundsOf(points2D.Select(pf => GeometryHelper.ToVector(pf, 0.0)).ToList()) : null;
    }

    private readonly DxfDocument document;
    private readonly Dictionary<string, Layer> layers;
    private readonly List<Vector32> points3D = new List<Vector32>();
    private readonly List<Point2D> points2D = new List<Point2D>();

    /// <summary>
    /// Each listed character is replaced by an underscore, then outer whitespace is trimmed. For
    /// example " x&lt;y " becomes "x_y".
    /// </summary>
    private static string ToLegalLayerName(string name)
    {
        char replacement = '_';
        string result = name;
        return result
            .Replace('\\', replacement)
            .Replace('<', replacement)
            .Replace('>', replacement)
            .Replace('/', replacement)
            .Replace('?', replacement)
            .Replace('"', replacement)
            .Replace(':', replacement)
            .Replace(';', replacement)
            .Replace('*', replacement)
            .Replace('|', replacement)
            .Replace(',', replacement)
            .Replace('=', replacement)
            .Replace('`', replacement)
            .Trim();
    }
}
