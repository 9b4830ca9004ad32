/*
 * Reads a DXF file with netDxf and turns its supported entities into drawable items. Import loads
 * the document, gathers entities from the typed collections into one list, and passes it to the
 * list overload of Get. That overload calls the single-entity Get for each entity and concatenates
 * the results. Lines, polylines, points, 3D faces and meshes map directly to features. Circles,
 * ellipses, arcs, splines and inserts at the origin are first converted or exploded into other
 * entities and sent back through Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using netDxf;
using netDxf.Entities;
using netDxf.Header;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Biz;
using Exception = System.Exception;

internal sealed class DxfShapeImporter : IShapeSource, ICoordinateSystemResolver
{
    #region CAD I/O

    /// <summary>
    /// A successful run returns the items with a null message. If the load throws or yields no
    /// document, the result has an empty item list and the Cad.Read.001 message, and the exception
    /// does not propagate.
    /// </summary>
    ImportResult ICoordinateSystemResolver.Import(string fullPath,
        Func<string, int?, HorizontalCoordinateSystem> readDelegate)
    {
        DxfDocument dxfDocument = null;
        ImportResult ret;
        try
        {
            var loaded = DxfDocument.Load(fullPath);
            dxfDocument = loaded;
            // A null document is logged with its DXF version and binary flag before the failure
            // result is returned. A load that throws returns the same result without logging.
            if (dxfDocument == null)
            {
                var dxfVersion = DxfDocument.CheckDxfFileVersion(fullPath, out var isBinary);
                ExceptionReporter.LogException(new Exception($"Unsupported DXF version:{dxfVersion.ToString()}, path:{fullPath}, binary:{isBinary.ToString()}"), false);
                ret = new ImportResult(new List<DrawableItem>(), new ValidationMessage("Cad.Read.001",
                    ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, string.Empty));
                return ret;
            }
        }
        catch (Exception)
        {
            ret = new ImportResult(new List<DrawableItem>(), new ValidationMessage("Cad.Read.001",
                ImportExportResources.CannotOpenFileMessage, ImportExportResources.CannotOpenFile, string.Empty));
            return ret;
        }

        // The collections are appended in this fixed order, so the result is grouped by entity
        // type: lines first, splines last.
        var xs = new List<EntityObject>();
        foreach (var l in dxfDocument.Lines)
            xs.Add(l);

        foreach (var p in dxfDocument.Polylines)
            xs.Add(p);
        foreach (var p in dxfDocument.LwPolylines)
            xs.Add(p);
        foreach (var p in dxfDocument.Points)
            xs.Add(p);
        foreach (var p in dxfDocument.Faces3d)
            xs.Add(p);
        foreach (var p in dxfDocument.PolyfaceMeshes)
            xs.Add(p);
        foreach (var p in dxfDocument.Meshes)
            xs.Add(p);
        foreach (var a in dxfDocument.Arcs)
            xs.Add(a);
        foreach (var a in dxfDocument.Inserts)
            xs.Add(a);
        foreach (var a in dxfDocument.Circles)
            xs.Add(a);
        foreach (var a in dxfDocument.Ellipses)
            xs.Add(a);
        foreach (var a in dxfDocument.Splines)
            xs.Add(a);
        
        var cross = new List<DrawableItem>();
        // Exceptions from conversion, such as the polyface face-size check, are not caught here
        // and leave Import.
        cross = Get(xs);
        ret = new ImportResult(cross, null);

        return ret;
    }

    private List<DrawableItem> Get(IReadOnlyList<EntityObject> d)
    {
        var rc = new List<DrawableItem>();
        foreach (var entityObject in d)
        {
            var result = Get(entityObject);
            rc.AddRange(result);
        }

        return rc;
    }

    /// <summary>
    /// Each braced block tests the entity against one type and appends that branch's output. An
    /// entity that matches none of them yields an empty list. The curve branches convert the entity
    /// and recurse, so the branch the converted entity lands in decides the output.
    /// </summary>
    private List<DrawableItem> Get(EntityObject entityObject)
    {
        var ret = new List<DrawableItem>();

        {
            if (entityObject is Line @in)
                ret.Add(new Polyline3DFeature(
                    string.Empty, null, @in.Layer.Name, null,
                    ModelMappings.GetEntityColor(@in), ModelMappings.GetEntityLineThickness(@in),
                    new List<Vector32>
                    {
                        ModelMappings.ToPoint3(@in.StartPoint),
                        ModelMappings.ToPoint3(@in.EndPoint)
                    }));
        }

        {
            if (entityObject is Polyline p)
                if (p?.Vertexes is var vs)
                {
                    var xs = vs.Select(v => ModelMappings.ToPoint3(v.Position)).ToList();
                    if (xs.Count > 0)
                    {
                        // A closed polyline repeats its first point at the end, so a closed
                        // triangle A, B, C is emitted as A, B, C, A.
                        if (p.IsClosed) xs.Add(xs[0]);
                        ret.Add(new Polyline3DFeature(
                            string.Empty,
                            null,
                            p.Layer.Name, null, ModelMappings.GetEntityColor(p), ModelMappings.GetEntityLineThickness(p), xs));
                    }
                }
        }

        {
            // PolygonalVertexes flattens the light polyline into 2D points, replacing bulged
            // segments with straight pieces. An empty result produces no item.
            if (entityObject is LwPolyline p)
                if (p?.PolygonalVertexes(15, 0.01, 0.5) is var vs)
                {
                    var xs = vs.Select(d => ModelMappings.ToVector2Lite(d)).ToList();
                    if (xs.Count > 0)
                    {
                        // The ring is closed by the flag or when the first and last stored vertex
                        // positions are equal.
                        if (p.IsClosed || p.Vertexes.First().Position == p.Vertexes.Last().Position) xs.Add(xs[0]);
                        var ps = new
                        {
                            e = p.Elevation
                        };
                        // A nonzero elevation is kept by passing every point through WithElevation
                        // and emitting a 3D polyline. At elevation zero the points stay 2D and
                        // form a PolygonShape.
                        if (ps.e != 0) ret.Add(new Polyline3DFeature(string.Empty, null, 
                                p.Layer.Name,
                                null, ModelMappings.GetEntityColor(p), ModelMappings.GetEntityLineThickness(p),
                                xs.Select(a => GeometryHelper.WithElevation(a, ps.e)).ToList()));
                        else
                            ret.Add(new PolygonShape(
                                string.Empty, null, p.Layer.Name,
                                null, ModelMappings.GetEntityColor(p),
                                ModelMappings.GetEntityLineThickness(p), xs));
                    }
                }
        }

        {
            if (entityObject is Point p)
                ret.Add(new PointFeature(
                    string.Empty,
                    null,
                    p.Layer.Name,
                    null,
                    ModelMappings.GetEntityColor(p),
                    ModelMappings.GetEntityPointSymbolSize(p),
                    ModelMappings.ToPoint3(p.Position)));
        }
        {
            // The face is split into the triangles first-second-third and third-fourth-first,
            // which share the first-to-third diagonal. Each triangle is added as a closed ring
            // only when BuildRing returns one.
            if (entityObject is Face3d f)
            {
                var fc = ModelMappings.GetEntityColor(f);
                var ft = ModelMappings.GetEntityLineThickness(f);
                var t1 = GeometryExtensions5.BuildRing(new[]
                {
                    ModelMappings.ToPoint3(f.FirstVertex),
                    ModelMappings.ToPoint3(f.SecondVertex),
                    ModelMappings.ToPoint3(f.ThirdVertex)
                });
                if (t1 != null)
                    ret.Add(new Polyline3DFeature(string.Empty, null,
                        f.Layer.Name,
                        null,
                        fc,
                        ft,
                        GeometryExtensions5.ToClosedRing(t1).ToList()));

                var t2 = GeometryExtensions5.BuildRing(new[]
                {
                    ModelMappings.ToPoint3(f.ThirdVertex),
                    ModelMappings.ToPoint3(f.FourthVertex),
                    ModelMappings.ToPoint3(f.FirstVertex)
                });
                if (t2 != null)
                    ret.Add(new Polyline3DFeature(string.Empty, null,
                        f.Layer.Name,
                        null,
                        fc,
                        ft,
                        GeometryExtensions5.ToClosedRing(t2).ToList()));
            }
        }
        {
            // Polyface faces use 1-based DXF vertex indexes, so each index is lowered by one to
            // address the 0-based vs list.
            if (entityObject is PolyfaceMesh pm)
            {
                var vs = pm.Vertexes.Select(v => ModelMappings.ToPoint3(v.Position)).ToList();
                var fs = new List<LineRecord>();
                foreach (var f in pm.Faces)
                {
                    // Every face gives the triangle of its first three indexes. A four-index face
                    // also adds a second triangle, and a larger face throws. For example, face (1,
                    // 2, 3, 4) gives (0, 1, 2) and (2, 3, 0).
                    fs.Add(new LineRecord(f.VertexIndexes[0] - 1, f.VertexIndexes[1] - 1, f.VertexIndexes[2] - 1));
                    var l = f.VertexIndexes.Count;
                    if (l <= 3) continue;
                    if (l == 4) fs.Add(new LineRecord(f.VertexIndexes[2] - 1, f.VertexIndexes[3] - 1, f.VertexIndexes[0] - 1));
                    else throw new Exception($"Unknown PolyfaceMeshFace vertex index count:{l}");
                }

                var s = new IndexedMesh(vs, fs);
                ret.Add(
                    new MeshShape(string.Empty,
                        null, pm.Layer.Name,
                        null,
                        ModelMappings.GetEntityColor(pm),
                        ModelMappings.GetEntityLineThickness(pm),
                        s
                    )
                );
            }
        }
        {
            if (entityObject is Mesh m)
            {
                // Mesh indexes are used as given. A face a, b, c, d, e yields k = 1..3 and the
                // triangles (a, b, c), (a, c, d), (a, d, e).
                var vs = m.Vertexes.Select(v => ModelMappings.ToPoint3(v)).ToList();
                // Each mesh face is split into a fan of triangles around its first index, unlike
                // the polyface case above.
                var fs = m.Faces.SelectMany(pt => Enumerable.Range(1, pt.Count() - 2)
                    .Select(k => new LineRecord(pt[0], pt[k], pt[k + 1]))).ToList();
                // When CreateMesh returns null, the mesh is dropped without a message.
                if (MeshExtensions.CreateMesh(vs, fs) is var s)
                    if (s != null)
                        ret.Add(
                            new MeshShape(string.Empty,
                                null, m.Layer.Name,
                                null,
                                ModelMappings.GetEntityColor(m),
                                ModelMappings.GetEntityLineThickness(m),
                                s
                            )
                        );
            }
        }

        {
            // Circles and ellipses are converted with precision 60 and arcs with 15. The resulting
            // polyline goes through a recursive Get.
            if (entityObject is Circle c)
            {
                ret.AddRange(Get(c.ToPolyline(60)));
            }
        }

        {
            if (entityObject is Ellipse e)
            {
                ret.AddRange(Get(e.ToPolyline(60)));
            }
        }

        {
            if (entityObject is Arc arc)
            {
                ret.AddRange(Get(arc.ToPolyline(15)));
            }
        }

        {
            if (entityObject is Spline s)
            {
                // A spline with no control points or null knots is skipped. If its conversion
                // throws, the error is logged and only this spline is lost.
                if (s.ControlPoints != null && s.ControlPoints.Count > 0 && s.Knots != null)
                    try
                    {
                        var ps = s.ToPolyline(15);
                        ret.AddRange(Get(ps));
                    }
                    catch (Exception e)
                    {
                        ExceptionReporter.LogException(e, false);
                    }
            }
        }
        {
            if (entityObject is Insert i)
            {
                // An insert placed away from the origin becomes a single point feature at its
                // insertion point. One at exactly the origin is exploded, and its parts, which may
                // include further inserts, are converted recursively.
                if (ModelMappings.ToPoint3(i.Position) != Vector32.GetZero())
                {
                    ret.Add(new PointFeature(
                        string.Empty,
                        null,
                        i.Layer.Name,
                        null,
                        ModelMappings.GetEntityColor(i),
                        ModelMappings.GetEntityPointSymbolSize(i),
                        ModelMappings.ToPoint3(i.Position)));
                }
                else
                {
                    var xs = i.Explode();
                    if (xs.Count > 0)
                    {
                        var q = Get(xs);
                        ret.AddRange(q);
                    }
                }
            }
        }

        return ret;
    }

    #endregion
}
