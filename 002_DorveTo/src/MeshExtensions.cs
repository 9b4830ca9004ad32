/*
 * Extension and helper methods over triangulated surfaces (Surface2) and indexed meshes
 * (IndexedMesh) that trace contours, compute normals and areas, weld vertices, split triangle sets
 * into coplanar surfaces, trace outlines and clip surfaces by polygons. A Surface2 is read through
 * parallel index tables: points, triangles (GetLines), edges (GetArcs), and adjacency lists
 * indexed by position, namely edge to triangles (GetSurfaces), vertex to edges (GetContours),
 * triangle to edges (GetTexts) and vertex to triangles (GetTins); BuildAdjacency builds such
 * tables from a triangle list. ContourGroups buckets edges by level, then TraceContour walks from
 * triangle to triangle across those edges. Clipping lifts 2D polygons onto the surface by triangle
 * interpolation, cuts surface edges where they cross the loop, inserts the cut points into the
 * loop, and hands both to ContourBuilder.BuildShape.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class MeshExtensions
{
    /// <summary>
    /// Yields one group per level that produced at least one contour, keyed by that level. A level
    /// whose contours all came back null adds nothing, because GroupBy over an empty list yields no
    /// group. The result is a lazy concatenation, but each level's contours are already traced
    /// before the level is appended.
    /// </summary>
    public static IEnumerable<IGrouping<double, ItemList>> ContourGroups(this Surface2 surface, double interval)
    {
        IEnumerable<IGrouping<double, ItemList>> groups = Enumerable.Empty<IGrouping<double, ItemList>>();

        foreach (var levelEdges in surface.GroupEdgesByLevel(interval))
        {
            var level = levelEdges.Key;
            var edges = levelEdges.Value;

            var contours = new List<ItemList>();
            // TraceContour removes the edges it consumes from this list, so the loop runs until
            // the list of edges crossing this level is empty.
            while (edges.Any())
            {
                var contour = surface.TraceContour(level, edges);
                if (contour != null)
                    contours.Add(contour);
            }

            // Every contour gets the same key, so this produces a single group holding all
            // contours at this level.
            var grouped = contours.GroupBy(item => level);
            groups = groups.Concat(grouped);
        }

        return groups;
    }

    /// <summary>
    /// 获取表面的所有三角面
    /// </summary>
    public static IReadOnlyCollection<Triangle> GetFaceTriangles(this Surface2 surface)
    {
        // Builds one Triangle per entry of GetLines from its three vertex indices in A, B, C
        // order; the list is pre-sized to the triangle count.
        var triangles = new List<Triangle>(surface.GetLines().Count);
        foreach (var line in surface.GetLines())
        {
            var first = surface.GetPoints()[line.VertexAIndex];
            var second = surface.GetPoints()[line.VertexBIndex];
            var third = surface.GetPoints()[line.VertexCIndex];
            triangles.Add(new Triangle(first, second, third));
        }
        return triangles;
    }

    /// <summary>
    /// 计算每个面的法向，然后取相邻面法向的平均值给点；如果给定标志，则面法向都朝上
    /// </summary>
    public static IReadOnlyList<Direction3D> ComputeVertexNormals(this Surface2 surface, bool pointUp)
    {
        // First pass: one direction per triangle, taken from TriangleGeometry.ComputeCircumradius
        // on the resolved triangle. With pointUp, any direction whose Z is negative is negated, so
        // every face direction has Z ≥ 0 before averaging.
        var faceNormals = new List<Direction3D>(surface.GetLines().Count);
        foreach (var line in surface.GetLines())
        {
            var normal = TriangleGeometry.ComputeCircumradius(ResolveTriangle(surface, line));
            if (pointUp)
            {
                if (normal.Z < 0)
                    normal = -normal;
            }
            faceNormals.Add(normal);
        }

        // Second pass: each vertex sums the face directions of the triangles GetTins lists for it,
        // scales by the face count and converts the result to a unit vector. For example, faces
        // (0,0,1) and (1,0,0) give (0.5,0,0.5), normalized to about (0.707,0,0.707).
        var vertexNormals = new List<Direction3D>(surface.GetPoints().Count);
        for (int i = 0; i < surface.GetPoints().Count; i++)
        {
            var faces = surface.GetTins()[i].GetItems();
            var sum = new Vector33(0, 0, 0);
            foreach (var face in faces)
                sum += faceNormals[face];
            sum = VectorExtensions2.Scale(sum, 1.0 / faces.Count);
            var unit = VectorExtensions2.ToUnitVector(sum);
            vertexNormals.Add(unit);
        }
        return vertexNormals;
    }

    /// <summary>
    /// Looks up the triangle record at this position in GetLines and resolves its corners against
    /// the surface's points.
    /// </summary>
    public static Triangle ResolveTriangleByIndex(this Surface2 surface, int index)
    {
        var line = surface.GetLines()[index];
        return surface.ResolveTriangle(line);
    }
    /// <summary>
    /// Resolves the three vertex indices against the surface's point list. ResolveIndexedTriangle
    /// does the same against an IndexedMesh's vertex list.
    /// </summary>
    public static Triangle ResolveTriangle(this Surface2 surface, LineRecord line)
    {
        var first = surface.GetPoints()[line.VertexAIndex];
        var second = surface.GetPoints()[line.VertexBIndex];
        var third = surface.GetPoints()[line.VertexCIndex];
        var triangle = new Triangle(first, second, third);
        return triangle;
    }
    public static Triangle ResolveIndexedTriangle(this IndexedMesh mesh, LineRecord line)
    {
        var first = mesh.Vertices[line.VertexAIndex];
        var second = mesh.Vertices[line.VertexBIndex];
        var third = mesh.Vertices[line.VertexCIndex];
        var triangle = new Triangle(first, second, third);
        return triangle;
    }

    /// <summary>
    /// Returns one segment per entry of GetArcs, boundary and interior edges alike, in arc order.
    /// </summary>
    public static IReadOnlyList<LineSegment> GetEdges(this Surface2 surface)
    {
        var segments = new List<LineSegment>();
        foreach (var arc in surface.GetArcs())
            segments.Add(new LineSegment(surface.GetPoints()[arc.Start], surface.GetPoints()[arc.End]));
        return segments;
    }

    /// <summary>
    /// Sums the 3D triangle areas, so sloping faces count their true area.
    /// </summary>
    public static double ComputeArea3D(this Surface2 surface)
    {
        return surface.GetFaceTriangles().Sum(TriangleGeometry.Area);
    }

    /// <summary>
    /// Sums the areas of the triangles after TriangleGeometry.ToTriangle2D converts each one to
    /// plan.
    /// </summary>
    public static double ComputeSurfaceArea(this Surface2 surface)
    {
        return surface.GetFaceTriangles().Sum(triangle => TriangleGeometry.Area(TriangleGeometry.ToTriangle2D(triangle)));
    }

    /// <summary>
    /// 合并位置重复的顶点，并清除退化的三角形
    /// </summary>
    public static IndexedMesh WeldDuplicateVertices(this IndexedMesh mesh)
    {
        // 匹配到重复顶点
        var positions = new Dictionary<Point2D, List<int>>();
        // Vertices are keyed by 2D position (ToPoint2D), so vertices with equal X and Y but
        // different Z fall into one bucket. Indices are appended in increasing order.
        for (int i = 0; i < mesh.Vertices.Count; i++)
        {
            var key = GeometryHelper.ToPoint2D(mesh.Vertices[i]);
            if (positions.ContainsKey(key))
                positions[key].Add(i);
            else
                positions.Add(key, new List<int> { i });
        }
        // Each bucket keeps its first and lowest index and maps every later index to it. The kept
        // index therefore never appears as a key, so a single lookup resolves any vertex.
        var replacements = new Dictionary<int, int>();
        foreach (var duplicates in positions.Values)
        {
            if (duplicates.Count <= 1)
                continue;
            var kept = duplicates[0];
            for (var j = 1; j < duplicates.Count; j++)
            {
                var removed = duplicates[j];
                replacements.Add(removed, kept);
            }
        }

        // Without replacements the mesh is left as is here, and only the degenerate-triangle pass
        // at the end runs.
        if (replacements.Any())
        {
            //重建三角形
            var rebuilt = new List<LineRecord>();
            foreach (var triangle in mesh.Triangles) //遍历所有三角形
            {
                // Each corner is redirected to its kept vertex. A triangle with two corners in one
                // bucket collapses and is dropped by the check that follows.
                var vertexA = replacements.ContainsKey(triangle.VertexAIndex) ? replacements[triangle.VertexAIndex] : triangle.VertexAIndex;
                var vertexB = replacements.ContainsKey(triangle.VertexBIndex) ? replacements[triangle.VertexBIndex] : triangle.VertexBIndex;
                var vertexC = replacements.ContainsKey(triangle.VertexCIndex) ? replacements[triangle.VertexCIndex] : triangle.VertexCIndex;
                if (vertexA != vertexB && vertexA != vertexC && vertexB != vertexC) //保留重建后非退化的三角形
                    rebuilt.Add(new LineRecord(vertexA, vertexB, vertexC));
            }
            // Surviving vertices are kept in their original order, which matches the compacted
            // indices computed next.
            var vertices = new List<Vector32>();
            for (int i = 0; i < mesh.Vertices.Count; i++)
                if (!replacements.ContainsKey(i))
                    vertices.Add(mesh.Vertices[i]);

            // Fewer than three distinct plan positions cannot form a triangle, so the weld fails
            // with null.
            if (vertices.Count < 3)
                return null;

            // Compacts indices by counting removed indices below each i; the int.MaxValue sentinel
            // keeps shift inside the list. E.g. 6 vertices with {2,4} removed: the sorted list
            // [2,4,Max] maps 0→0, 1→1, 3→2, 5→3, and gives 2 and 4 no entry.
            var removedIndices = replacements.Keys.ToList();
            removedIndices.Add(int.MaxValue);
            removedIndices.Sort(); //清除不再使用的顶点
            var newIndices = new Dictionary<int, int>();
            var shift = 0;
            for (int i = 0; i < mesh.Vertices.Count; i++)
            {
                while (i > removedIndices[shift]) shift++;
                if (i != removedIndices[shift])
                    newIndices.Add(i, i - shift);
            }

            // Rebuilt triangles reference only kept indices, so every lookup in newIndices
            // succeeds.
            var remapped = new List<LineRecord>();
            foreach (var triangle in rebuilt)
            {
                var indexA = newIndices[triangle.VertexAIndex];
                var indexB = newIndices[triangle.VertexBIndex];
                var indexC = newIndices[triangle.VertexCIndex];
                remapped.Add(new LineRecord(indexA, indexB, indexC));
            }
            // CreateMesh returns null when no triangle survived or an index is out of range, and
            // that null ends the weld.
            mesh = CreateMesh(vertices, remapped);
            if (mesh == null)
                return null;
        }

        {//清除内部退化的三角形
            // Runs on both paths. On the replacement path the triangles are already
            // non-degenerate, so this mainly matters when nothing was welded. The vertex list is
            // passed on unchanged, including vertices no longer referenced, and CreateMesh yields
            // null if no triangle is left.
            var valid = new List<LineRecord>();
            foreach (var triangle in mesh.Triangles)
                if (triangle.VertexAIndex != triangle.VertexBIndex && triangle.VertexAIndex != triangle.VertexCIndex && triangle.VertexBIndex != triangle.VertexCIndex)
                    valid.Add(triangle);
            return CreateMesh(mesh.Vertices, valid);
        }
    }

    /// <summary>
    /// 将三角形按共面连接关系分组，并为每组构造表面
    /// </summary>
    public static IList<Surface2> SplitIntoConnectedMeshes(IEnumerable<Triangle> triangles)
    {
        //将面按连接关系分块
        var remaining = triangles.ToList();
        // Each outer pass takes the first remaining triangle as its seed, so remaining always
        // shrinks and the loop ends.
        IList<Surface2> surfaces = new List<Surface2>();
        while (remaining.Count > 0)
        {
            var group = new List<Triangle> { remaining.First() };
            var seed = group.First(); remaining.Remove(seed);

            // The tester starts from the seed triangle and decides which other triangles may join
            // its group.
            var tester = new CoplanarTester(seed);
            var added = true;
            // Repeats full sweeps until one adds nothing, because a triangle rejected early in a
            // sweep may be accepted after later triangles join. j only advances when nothing was
            // removed, since RemoveAt shifts the next item into slot j.
            while (added)
            {
                added = false;
                for (var j = 0; j < remaining.Count; )
                {
                    var candidate = remaining[j];
                    if (tester.TryAddTriangle(candidate))
                    {
                        group.Add(candidate);
                        remaining.RemoveAt(j);
                        added = true;
                    }
                    else
                        j++;
                }
            }

            try
            {
                // Welds the group into an indexed mesh. If this or TriangulationMesh.Create
                // returns null, useTriangles stays true and each original triangle becomes its own
                // surface.
                var mesh = new IndexedMesh(group).WeldDuplicateVertices();
                var useTriangles = true;

                if (mesh != null)
                {
                    var surface = TriangulationMesh.Create(mesh);
                    if (surface != null)
                    {
                        useTriangles = false;
                        // Each polygon from BuildPolygons is kept whole when its outline is a
                        // simple loop; otherwise it is replaced by one surface per triangle.
                        foreach (var polygon in TopologyOptimizer.BuildPolygons(surface))
                        {
                            if (polygon.IsSimpleLoop())
                                surfaces.Add(polygon);
                            else //没有办法固化表面，就还是直接使用三角形面
                            {
                                var faces = polygon.GetFaceTriangles();
                                foreach (var face in faces)
                                    surfaces.Add(CreateMeshFromTriangle(face));
                            }
                        }
                    }
                }

                if (useTriangles)
                    foreach (var face in group)
                        surfaces.Add(CreateMeshFromTriangle(face));

            }
            catch (Exception ex)
            {
                // A failure in this group is wrapped and passed to ExceptionRelay. Surfaces
                // already added for the group stay in the result, and the outer loop moves on.
                ExceptionRelay.Relay(new Exception(StringResolver.ResolveString(-1973033583), ex));
            }
        }

        return surfaces;
    }

    public static Surface2 CreateMeshFromTriangle(Triangle triangle)
    {
        // The three corners become vertices 0, 1 and 2 of a one-triangle mesh, which is then
        // turned into a surface.
        var mesh = CreateMesh(triangle.GetCorners(), new List<LineRecord> { new LineRecord(0, 1, 2), }); return TriangulationMesh.Create(mesh);
    }

    /// <summary>
    /// 获取表面在平面上的范围
    /// </summary>
    public static Rectangle2 GetBoundingBox(this Surface2 surface)
    {
        // Uses only the X and Y of each vertex; Z is ignored.
        return GeometryExtensions.BoundsOf(surface.GetPoints().Select(point => new Point2D(point.X, point.Y)).ToList());
    }

    public static double GetMinZ(this Surface2 surface)
    {
        // Enumerable.Min throws InvalidOperationException on an empty point list, and GetMaxZ
        // behaves the same way with Max.
        return surface.GetPoints().Select(point => point.Z).Min();
    }

    public static double GetMaxZ(this Surface2 surface)
    {
        return surface.GetPoints().Select(point => point.Z).Max();
    }

    public static IList<Projection> GetTriangleProjections(this Surface2 surface)
    {
        // One Projection per triangle, in GetLines order; the clipping helpers scan this list for
        // the first triangle that contains a point.
        return surface.GetFaceTriangles().Select(triangle => new Projection(triangle)).ToList();
    }

    /// <summary>
    /// 搜索最邻近点的索引
    /// </summary>
    public static int FindNearestVertexIndex(this Surface2 surface, Vector32 point)
    {
        // Linear scan by 3D distance. Returns -1 when the surface has no points; on ties the
        // lowest index wins because the comparison is strict.
        var nearest = double.PositiveInfinity;
        var index = -1;
        for (int i = 0; i < surface.GetPoints().Count; i++)
        {
            var offset = surface.GetPoints()[i] - point;
            var distance = offset.Length;
            if (distance < nearest)
            {
                nearest = distance;
                index = i;
            }
        }
        return index;
    }

    public static IEnumerable<TripleSet> MapTriangles(this IProjectCollections collections)
    {
        // Lazy: the point lookups happen each time the sequence is enumerated.
        return collections.GetLines().Select(line => new TripleSet(collections.GetPoints()[line.VertexAIndex], collections.GetPoints()[line.VertexBIndex], collections.GetPoints()[line.VertexCIndex]));
    }

    public static ListPair CreateFromFlatIndices(IReadOnlyList<Point2D> points, IReadOnlyList<int> indices)
    {
        var triangles = new List<LineRecord>();
        // Each pass consumes three indices, so the count is expected to be a multiple of three.
        // E.g. [0,1,2, 2,1,3] yields triangles (0,1,2) and (2,1,3).
        for (var i = 0; i < indices.Count(); )
        {
            var first = indices[i++];
            var second = indices[i++];
            var third = indices[i++];
            triangles.Add(new LineRecord(first, second, third));
        }
        return CreateFromTriangles(points, triangles);
    }

    public static ListPair CreateFromTriangles(IEnumerable<Point2D> points, IEnumerable<LineRecord> triangles)
    {
        var valid = new List<LineRecord>();
        // Drops any triangle with a repeated index; indices are not range-checked here. Returns
        // null when no triangle is left.
        foreach (var triangle in triangles)
        {
            if (triangle.VertexAIndex == triangle.VertexBIndex) continue; // 跳过零面积三角形
            if (triangle.VertexAIndex != triangle.VertexCIndex && triangle.VertexBIndex != triangle.VertexCIndex)
                valid.Add(triangle);
        }
        if (valid.Count == 0)
            return null;
        return new ListPair(points, valid);
    }

    public static IndexedMesh CreateMesh(IEnumerable<Vector32> vertices, IEnumerable<LineRecord> triangles)
    {
        var vertexList = vertices.ToList();
        var count = vertexList.Count;
        var triangleList = triangles.ToList();
        // Returns null for an empty triangle list or when any corner lies outside [0, vertex
        // count). E.g. with 3 vertices, an index of 3 or -1 rejects the whole mesh.
        if (triangleList.Count == 0)
            return null;
        foreach (var triangle in triangleList)
            if (triangle.VertexAIndex >= count || triangle.VertexAIndex < 0 || triangle.VertexBIndex >= count || triangle.VertexBIndex < 0 || triangle.VertexCIndex >= count || triangle.VertexCIndex < 0)
                return null;
        return new IndexedMesh(vertexList, triangleList);
    }

    public static IndexedMesh ToMesh(this Surface2 surface)
    {
        if (surface is null)
            return null;
        return new IndexedMesh(surface.GetPoints(), surface.GetLines());
    }

    public static bool IsSimpleLoop(this Surface2 surface)
    {
        if (surface == null)
            return false;
        // False also when TraceOutline cannot build an outline, for example when the surface has
        // no boundary edges or a loop's first point lies outside the largest loop.
        var outline = surface.TraceOutline();
        if (outline == null)
            return false;
        // Returns false when the leader or any member is not reported as simple by
        // GeometryExtensions5.IsSimple.
        if (outline.GetLeader() == null || !GeometryExtensions5.IsSimple(outline.GetLeader()))
            return false;
        if (outline.GetMembers().Any(member => member is null || !GeometryExtensions5.IsSimple(member)))
            return false;
        return true;
    }

    public static ElementGroup TraceOutline(this Surface2 surface)
    {
        //check for boundary edges
        IList<int> boundary = new List<int>();
        // GetSurfaces is read per edge index, in step with GetArcs; boundary edges are collected
        // in increasing edge order.
        for (int i = 0; i < surface.GetArcs().Count; i++)
            if (surface.GetSurfaces()[i].Values().Count() == 1) // ==1 => only one triangle has it
                boundary.Add(i);

        if (boundary.Count == 0)
            return null; //needs at least one boundary edge
        // Boundary edges are chained head to tail into vertex chains. A chain that returns to its
        // start lists that vertex twice, and TraceLoops splits it there.
        var loops = new List<ItemSequence>();
        var chain = new List<int>();
        var start = boundary[0]; chain.Add(surface.GetArcs()[start].Start); chain.Add(surface.GetArcs()[start].End); boundary.RemoveAt(0);
        //keep track of the current endpoint
        var current = chain.Last();
        while (boundary.Count > 0)
        {
            //find touching edges
            var vertexEdges = surface.GetContours()[current];
            // Only unused boundary edges at the current vertex qualify. Intersect keeps the order
            // of boundary, so the lowest-numbered edge is taken first.
            var touching = boundary.Intersect(vertexEdges.GetValues()).ToList();
            if (touching.Count == 0)
            {
                //no touching edges, close this chain
                loops.AddRange(TraceLoops(chain, surface));
                chain.Clear();

                // Starts a new chain from the next unused boundary edge, in that edge's stored
                // direction.
                start = boundary[0]; chain.Add(surface.GetArcs()[start].Start); chain.Add(surface.GetArcs()[start].End); boundary.RemoveAt(0);
                current = chain.Last();
            }
            else
            {
                //just take the first one
                var next = touching.First();
                var edge = surface.GetArcs()[next]; boundary.Remove(next);
                //find the other end
                var other = current == edge.Start ? edge.End : edge.Start;
                chain.Add(other); current = other;
            }
        }
        // Flushes the last chain, because the loop stops as soon as boundary is empty.
        loops.AddRange(TraceLoops(chain, surface));

        //find the biggest component
        var largestArea = double.MinValue; var largest = -1;
        // The loop with the largest ComputeArea value becomes the outer boundary; on ties the
        // earlier loop is kept.
        for (int i = 0; i < loops.Count; i++)
        {
            var area = GeometryExtensions5.ComputeArea(GeometryExtensions5.ToPolygon(loops[i]));
            if (area > largestArea)
            {
                largestArea = area;
                largest = i;
            }
        }

        //now check that the other components are inside the biggest one
        var outer = GeometryExtensions5.ToPolygon(loops[largest]);
        // Every loop, including the outer one, is tested here, and a single failing loop makes the
        // whole outline null.
        foreach (var loop in loops)
            if (!GeometryExtensions5.ContainsPointWithTolerance(outer, GeometryHelper.ToPoint2D(loop[0]))) //just check the first point
                return null;

        //construct new face
        var leader = loops[largest];
        // All loops other than the largest become holes, in their original order.
        var holes = new List<ItemSequence>();
        for (var i = 0; i < loops.Count; i++)
            if (i != largest)
                holes.Add(loops[i]);
        return SurveyItemFactory.CreateElementGroup(leader, holes);
    }

    public static IndexedMesh BuildMeshFromTopology(ListPair topology, IDictionary<Point2D, Vector32> lookup)
    {
        // Rejects the topology when a triangle index exceeds lookup.Count - 1. Each topology point
        // is then replaced by its 3D vertex from lookup, and a point missing from lookup makes the
        // indexer throw KeyNotFoundException.
        var maxIndex = lookup.Count - 1;
        if (topology.GetLines().Any(line => line.VertexAIndex > maxIndex || line.VertexBIndex > maxIndex || line.VertexCIndex > maxIndex))
            return null; // prevent out of bounds exception
        return new IndexedMesh(topology.GetPoints().Select(point => lookup[point]).ToList(), topology.GetLines());
    }

    /// <summary>
    /// 将裁剪多边形应用于表面
    /// </summary>
    public static List<Surface2> SplitByPlanes(Surface2 surface, IReadOnlyList<ReadOnlyPointList> polygons)
    {
        // Null when the surface has no usable outline. Otherwise PathMerger.ExpandAllSegments
        // combines the outline with the polygons, each resulting region is clipped on its own, and
        // regions that clip to null are skipped.
        var outline = TraceOutline(surface);
        if (outline == null)
            return null;
        var regions = PathMerger.ExpandAllSegments(SurveyItemFactory.ToItemGroup(outline), polygons);
        var result = new List<Surface2>();
        foreach (var region in regions)
        {
            var clipped = ClipToRegion(surface, region);
            if (clipped != null)
                result.Add(clipped);
        }
        return result;
    }

    /// <summary>
    /// 将表面裁剪到某个多边形
    /// </summary>
    public static Surface2 SliceByPolygon(Surface2 surface, ReadOnlyPointList polygon)
    {
        // Step one lifts each polygon vertex to 3D. It uses interpolation on the first triangle
        // whose projection contains the vertex, and otherwise the nearest edge of the outline's
        // leader loop.
        var projections = surface.GetTriangleProjections();
        var boundaryPoints = new List<Vector32>();

        IReadOnlyList<LineSegment> outline = null;
        foreach (var point in polygon)
        {
            var found = false;
            foreach (var projection in projections)
                if (TriangleGeometry.InterpolateZInclusive(projection, point) is double interpolated) //interpolate the height on the triangle if it exists
                { boundaryPoints.Add(GeometryHelper.ToVector(point, interpolated)); found = true; break; }

            //the point is not on the surface, take the height from the closest outline edge
            if (!found)
            {
                // The outline is traced only once, for the first vertex that misses every
                // triangle.
                if (outline == null)
                    outline = GeometryExtensions5.GetEdges(surface.TraceOutline().GetLeader());
                // best stays NaN if no outline segment is closer than double.MaxValue.
                Vector32 best = Vector32.GetNaN();
                var bestDistance = double.MaxValue;
                foreach (var segment in outline)
                {
                    var segment3D = segment; var segment2D = GeometryExtensions3.ProjectTo2D(segment3D);
                    var projected = GeometryExtensions3.ProjectPoint(segment2D, point, true);
                    var distance = GeometryHelper.PlanDistance(projected, point);
                    if (distance < bestDistance)
                    {
                        // Height is linear along the segment by plan distance. E.g. a segment from
                        // (0,0,10) to (4,0,30) and a point at (1,3) project to (1,0), giving ratio
                        // 0.25 and height 15.
                        var ratio = GeometryHelper.PlanDistance(segment2D.Start, projected) / segment2D.Length();
                        var height = segment3D.start.Z + ratio * (segment3D.end.Z - segment3D.start.Z);
                        best = GeometryHelper.ToVector(point, height);
                        bestDistance = distance;
                    }
                }
                boundaryPoints.Add(best);
            }
        }

        var ring = GeometryExtensions5.BuildRing(boundaryPoints);
        var bounds = GeometryExtensions5.ToShape(polygon);

        //build an accelerating structure for point in polygon and splitting edges
        var index = new SegmentIndex2((bounds.GetWidth() + bounds.GetHeight()) / 8d, 25);
        foreach (var polygonEdge in GeometryExtensions5.GetEdges(polygon))
            index.AddSite(polygonEdge); //add all
        var cutPoints = new List<Vector32>();
        var segments = new List<LineSegment>();
        // Only interior edges are cut; edges with a single adjacent triangle are skipped.
        for (var i = 0; i < surface.GetArcs().Count; i++)
        {
            if (surface.GetSurfaces()[i].Values().Count() == 1) //this edge doesnt have two triangles around it - its a boundary edge
                continue;
            var edge3D = surface.GetEdgeSegment(i);
            var edge2D = GeometryExtensions3.ProjectTo2D(edge3D);
            var hits = index.FindCandidates(edge2D, true);
            // Inside is decided at the edge's start, with tolerance; after that, each hit switches
            // between inside and outside.
            var startInside = GeometryExtensions5.ContainsPointWithTolerance(polygon, edge2D.Start);
            if (hits.Any())
            {
                var points = new List<Vector32>();
                var distances = new List<double>();
                var length = edge2D.Length(); //length of line
                points.Add(edge3D.start); distances.Add(0); points.Add(edge3D.end); distances.Add(length);//add the first and last of the edge

                foreach (var hit in hits)
                {
                    var hitPoint = hit.Item2;
                    var distance = GeometryHelper.PlanDistance(edge2D.Start, hitPoint);
                    var ratio = distance / length;
                    // Cut height is interpolated by plan distance. E.g. an edge from Z 10 to Z 20
                    // with plan length 10 and a hit 4 from its start gives Z 14.
                    var height = ratio * edge3D.end.Z + (1 - ratio) * edge3D.start.Z;
                    var cut = GeometryHelper.ToVector(hitPoint, height);

                    cutPoints.Add(cut);

                    // Keeps points sorted by distance from the start. Entry 0 is the start at
                    // distance 0, and each hit goes before the first entry farther away, at the
                    // latest just before the end.
                    for (var j = 1; j < points.Count; j++)//insert in order
                        if (distance < distances[j])
                        {
                            points.Insert(j, cut);
                            distances.Insert(j, distance);
                            break;
                        }
                }
                // Keeps every second span, starting at the edge start if the start is inside and
                // at the first cut otherwise. E.g. a start inside with one hit gives [start, cut,
                // end] and keeps start→cut; a start outside keeps cut→end.
                for (var j = startInside == true ? 0 : 1; j < points.Count - 1; j += 2)
                    segments.Add(new LineSegment(points[j], points[j + 1])); //chain together edge points
            }
            else if (startInside)
                segments.Add(edge3D); //add uncut surface edges, but only if inside
        }
        {
            //insert the cut points into the boundary
            var boundary = ring.ToList();
            // Each cut point is spliced in after its closest ring edge, measured to the point's
            // projection on that edge. The wrap-around edge from last to first is included, and
            // points inserted earlier count for later ones.
            foreach (var cutPoint in cutPoints)
            {
                var cut2D = GeometryHelper.ToPoint2D(cutPoint);
                //search for the closest boundary edge
                var closest = -1;
                var closestDistance = double.MaxValue;
                for (var k = 0; k < boundary.Count; k++)
                {
                    var next = (k + 1) % boundary.Count;
                    var distance = GeometryHelper.PlanDistance(GeometryExtensions3.ProjectPoint(new PointPair2(GeometryHelper.ToPoint2D(boundary[k]), GeometryHelper.ToPoint2D(boundary[next])), cut2D, true), cut2D);
                    if (distance < closestDistance)
                    {
                        closest = k;
                        closestDistance = distance;
                    }
                }

                //check that its a new point - if its at the end of a line thats already there, then we dont want to insert it
                var after = (closest + 1) % boundary.Count;
                if (cut2D != GeometryHelper.ToPoint2D(boundary[closest]) && cut2D != GeometryHelper.ToPoint2D(boundary[after])) //not inserted already at the other end of the line
                    boundary.Insert(closest + 1, cutPoint);
            }
            var result = GeometryExtensions5.BuildRing(boundary);
            // Passes no extra vertices and no holes; the shape is built from the kept edge pieces
            // and the ring with the cut points added.
            return ContourBuilder.BuildShape(new List<Vector32>(), segments, result, (IReadOnlyList<ItemSequence>)null);
        }
    }

    public static List<Surface2> SplitByPlanesAlternate(Surface2 surface, IReadOnlyList<ReadOnlyPointList> polygons)
    {
        // Same flow as SplitByPlanes, but the regions come from PathMerger.ResolveAgainstPaths.
        var outline = TraceOutline(surface);
        if (outline == null)
            return null;
        var regions = PathMerger.ResolveAgainstPaths(SurveyItemFactory.ToItemGroup(outline), polygons);
        var result = new List<Surface2>();
        foreach (var region in regions)
        {
            var clipped = ClipToRegion(surface, region);
            if (clipped != null)
                result.Add(clipped);
        }
        return result;
    }

    public static Vector32 GetEdgeStart(this Surface2 surface, int index)
    {
        return surface.GetPoints()[surface.GetArcs()[index].Start];
    }

    public static Vector32 GetEdgeEnd(this Surface2 surface, int index)
    {
        return surface.GetPoints()[surface.GetArcs()[index].End];
    }

    public static LineSegment GetEdgeSegment(this Surface2 surface, int index)
    {
        var arc = surface.GetArcs()[index];
        return new LineSegment(surface.GetPoints()[arc.Start], surface.GetPoints()[arc.End]);
    }

    private static Surface2 ClipToRegion(Surface2 surface, ItemGroup region)
    {
        if (region == null)
            return null;

        var projections = surface.GetTriangleProjections();
        // Lifts the primary polygon onto the surface; if any of its points lies off every
        // triangle, the region yields null.
        var outer = ToLoop(projections, region.GetPrimary());

        if (outer == null)
            return null;

        // Holes that cannot be lifted are dropped instead of failing the region.
        var holes = region.GetItems().Select(item => ToLoop(projections, item)).Where(loop => loop != null).ToList();

        var segments = GetEdges(surface); var vertices = new List<Vector32>();

        // All surface edges, boundary ones included, are cut first against the outer loop keeping
        // the inside, then against each hole keeping the outside. Each cut returns the remaining
        // segments and the loop with cut points inserted, and both feed the next step.
        var cut = CutSegmentsAgainstLoop(segments, outer, true); outer = cut.Item2; segments = cut.Item1;

        for (var i = 0; i < holes.Count; i++)
        {
            cut = CutSegmentsAgainstLoop(segments, holes[i], false);
            segments = cut.Item1; holes[i] = cut.Item2;
        }

        return ContourBuilder.BuildShape(vertices, segments, outer, holes);
    }

    internal static (List<Edge2>, List<Contour3>, List<Hole>, List<ContourRecord>, List<IndexCollector>) BuildAdjacency(IReadOnlyList<LineRecord> triangles, int vertexCount)
    {
        //this constructs the neighbor lists of triangle to edge, edge to triangle and vertex to edge/triangle.

        var edges = new List<Edge2>();
        // Edges are deduplicated by their unordered vertex pair. An edge keeps the direction of
        // the first triangle that produced it, and its index is its position in edges.
        var edgeLookup = new Dictionary<int, List<int>>();
        foreach (var triangle in triangles)
        {
            //Create the edges of a triangle
            var edgeAB = new Edge2(triangle.VertexAIndex, triangle.VertexBIndex);
            var edgeBC = new Edge2(triangle.VertexBIndex, triangle.VertexCIndex);
            var edgeCA = new Edge2(triangle.VertexCIndex, triangle.VertexAIndex);

            if (TryAddEdge(edgeLookup, edgeAB))
                edges.Add(edgeAB);

            if (TryAddEdge(edgeLookup, edgeBC))
                edges.Add(edgeBC);

            if (TryAddEdge(edgeLookup, edgeCA))
                edges.Add(edgeCA);
        }

        var triangleEdges = new List<Contour3>();
        // Placeholders so that triangleEdges can be filled by triangle index in the loop that
        // follows.
        for (var i = 0; i < triangles.Count; i++)
            triangleEdges.Add(null); //pre allocate
        var edgeTriangles = new List<Hole>();
        for (var i = 0; i < edges.Count; i++)
            edgeTriangles.Add(new Hole());

        //Pre allocate
        var vertexEdges = new List<ContourRecord>(); var vertexTriangles = new List<IndexCollector>();
        // Every vertex index in the triangles must be below vertexCount, or the list indexing that
        // follows throws.
        for (var i = 0; i < vertexCount; i++) { vertexEdges.Add(new ContourRecord()); vertexTriangles.Add(new IndexCollector()); }

        //Create the edges per vertex
        for (var i = 0; i < edges.Count; i++)
        {
            vertexEdges[edges[i].Start].AddValue(i);
            vertexEdges[edges[i].End].AddValue(i);
        }

        //Find the edges of each triangle and the triangles around each edge
        for (var i = 0; i < triangles.Count; i++)
        {
            //Here we keep track of the triangles around each vertex
            var vertexA = triangles[i].VertexAIndex;
            var vertexB = triangles[i].VertexBIndex;
            var vertexC = triangles[i].VertexCIndex;
            vertexTriangles[vertexA].Add(i); vertexTriangles[vertexB].Add(i); vertexTriangles[vertexC].Add(i);

            //Here we find the edges of each vertex
            var edgesA = vertexEdges[vertexA].GetValues();
            var edgesB = vertexEdges[vertexB].GetValues();
            var edgesC = vertexEdges[vertexC].GetValues();

            //the edge shared by two vertices of the triangle
            var sharedAB = edgesA.Intersect(edgesB).Single();
            var sharedBC = edgesB.Intersect(edgesC).Single();
            var sharedCA = edgesC.Intersect(edgesA).Single();
            // Stores the edges in AB, BC, CA order, which is the order TryFindNextEdge checks
            // them.
            triangleEdges[i] = new Contour3(sharedAB, sharedBC, sharedCA);

            //Create a ring around each edge, this is so we can traverse a mesh face
            edgeTriangles[sharedAB].Add(i); edgeTriangles[sharedBC].Add(i); edgeTriangles[sharedCA].Add(i);
        }

        // Returned as edges, triangle→edges, edge→triangles, vertex→edges and vertex→triangles,
        // all indexed by position.
        return (edges, triangleEdges, edgeTriangles, vertexEdges, vertexTriangles);
    }

    private static bool TryAddEdge(Dictionary<int, List<int>> edgeLookup, Edge2 edge)
    {
        // Orders the pair so that (5,2) and (2,5) share one key: the lower index maps to a list of
        // higher indices. Returns true only for a pair not seen before, so adding (2,5) and then
        // (5,2) gives true, then false.
        int low, high;
        if (edge.Start < edge.End)
        {
            low = edge.Start;
            high = edge.End;
        }
        else
        {
            low = edge.End;
            high = edge.Start;
        }

        if (!edgeLookup.ContainsKey(low))
        {
            edgeLookup.Add(low, new List<int>());
            edgeLookup[low].Add(high);
            return true;
        }
        if (edgeLookup[low].Contains(high))
            return false;

        edgeLookup[low].Add(high);
        return true;
    }

    private static Dictionary<double, List<int>> GroupEdgesByLevel(this Surface2 surface, double interval)
    {
        var levels = new Dictionary<double, List<int>>(); //height/list of edges

        // Lists each edge under every contour level in the range (lowest Z, highest Z]. A
        // horizontal edge gets no level, so InterpolateAtLevel never sees equal end heights for
        // these edges.
        for (int i = 0; i < surface.GetArcs().Count; i++)
        {
            var startZ = surface.GetEdgeStart(i).Z;
            var endZ = surface.GetEdgeEnd(i).Z;
            double low = Math.Min(startZ, endZ), high = Math.Max(startZ, endZ);
            foreach (var level in GetLevels(low, high, interval))
            {
                //add to list
                if (!levels.ContainsKey(level))
                    levels.Add(level, new List<int>());
                levels[level].Add(i);
            }
        }
        return levels;
    }

    private static IEnumerable<double> GetLevels(double low, double high, double interval)
    {
        var levels = new List<double>();
        // Levels are whole multiples of interval strictly above low, up to and including high.
        // E.g. low 3.2, high 7, interval 2: floor(1.6)+1 = 2, giving levels 4 and 6; with low
        // exactly 4 the first level is 6. Computing each level as step * interval makes equal
        // levels bitwise equal across edges, which the dictionary keys rely on.
        var step = Convert.ToInt32(Math.Floor(low / interval)) + 1; //first level above the start
        var level = step * interval;
        while (level <= high)
        {
            levels.Add(level);
            level = interval * (++step); //next one
        }
        return levels;
    } //assumes increasing

    private static ItemList TraceContour(this Surface2 surface, double level, List<int> edges)
    {
        // Exact point lookup, used to detect that the walk has reached a point already on this
        // contour.
        var added = new HashSet<Vector32>(); //look up of added point
        var points = new List<Vector32>(); //ordered
        // The first remaining edge starts the contour and is consumed at once.
        var startEdge = edges.First();
        edges.RemoveAt(0);
        int previousEdge = 0;

        var start = surface.GetEdgeStart(startEdge);
        var end = surface.GetEdgeEnd(startEdge);

        var first = InterpolateAtLevel(start, end, level);
        points.Add(first); added.Add(first);
        // An edge has one adjacent triangle on the boundary and two in the interior; the forward
        // walk leaves through the first of them.
        var startTriangles = surface.GetSurfaces()[startEdge].Values().ToList(); //triangles adjacent to the starting edge

        var triangle = startTriangles.First();
        int lastTriangle, nextEdge;
        // Forward walk: in the current triangle, take an unused edge at this level, add its
        // crossing point, then step into the triangle on the other side of that edge. It stops
        // when no such edge remains or the edge is on the boundary.
        do
        {
            lastTriangle = triangle;
            if (!TryFindNextEdge(surface.GetTexts()[triangle], edges, out nextEdge))
                break;

            var edgeStart = surface.GetEdgeStart(nextEdge);
            var edgeEnd = surface.GetEdgeEnd(nextEdge);

            var point = InterpolateAtLevel(edgeStart, edgeEnd, level);
            if (added.Contains(point) && points.Last() != point) //if its not a closed loop, stop now
            {
                edges.Add(previousEdge);
                break;
            }

            edges.Remove(nextEdge);
            previousEdge = nextEdge;
            points.Add(point);
            added.Add(point);
        }
        while (TryGetNextTriangle(surface.GetSurfaces()[nextEdge], ref triangle));

        // For an interior start edge the contour may also run the other way. If the forward walk
        // ended in the second start triangle, the loop is closed by repeating the first point;
        // otherwise a backward walk from that triangle prepends points.
        if (startTriangles.Count == 2)
        {
            triangle = startTriangles.Last();
            if (triangle == lastTriangle)
                points.Add(points.First()); //close the loop
            else
            {
                int otherEdge;
                do
                {
                    if (!TryFindNextEdge(surface.GetTexts()[triangle], edges, out otherEdge))
                        break;

                    var edgeStart = surface.GetEdgeStart(otherEdge);
                    var edgeEnd = surface.GetEdgeEnd(otherEdge);

                    var point = InterpolateAtLevel(edgeStart, edgeEnd, level);
                    if (added.Contains(point) && points.First() != point)
                    {
                        edges.Add(previousEdge);
                        break;
                    }

                    edges.Remove(otherEdge);
                    previousEdge = otherEdge;
                    points.Insert(0, point);
                    added.Add(point);
                }
                while (TryGetNextTriangle(surface.GetSurfaces()[otherEdge], ref triangle));
            }
        }
        // MakeValidRing decides the final result; ContourGroups drops a null contour.
        return GeometryExtensions4.MakeValidRing(points);
    }

    private static bool TryFindNextEdge(Contour3 triangleEdges, ICollection<int> candidates, out int edge)
    {
        //one of the edges of the triangle must still be in the candidate set

        edge = -1;
        // Checks the triangle's edges in stored order and returns the first one still in
        // candidates. When none is left, edge stays -1 and the method returns false.
        var first = triangleEdges.GetFirst(); var second = triangleEdges.GetSecond(); var third = triangleEdges.GetThird();
        if (candidates.Contains(first))
            edge = first;
        else if (candidates.Contains(second))
            edge = second;
        else if (candidates.Contains(third))
            edge = third;
        return edge != -1;
    }

    private static bool TryGetNextTriangle(Hole edgeTriangles, ref int triangle)
    {
        //find the other triangle around the edge
        int candidate;
        // Returns the first triangle on the edge other than the current one. On a boundary edge
        // only the current triangle is listed, so triangle becomes -1 and the walk ends.
        var next = -1;
        foreach (var item in edgeTriangles.Values())
        {
            candidate = item;
            if (candidate != triangle)
            {
                next = candidate;
                break;
            }
        }
        triangle = next; return triangle != -1;
    }

    private static Vector32 InterpolateAtLevel(Vector32 start, Vector32 end, double level)
    {
        //interpolate between the two values
        var ratio = (level - start.Z) / (end.Z - start.Z);
        var offset = VectorExtensions2.Scale(GeometryHelper.VectorBetween(start, end), ratio);
        return start + offset;
    }

    /// <summary>
    /// 将顶点索引链在重复的顶点处拆分为闭合环
    /// </summary>
    internal static List<ItemSequence> TraceLoops(IList<int> chain, Surface2 surface)
    {
        // Splits a vertex chain at repeated vertices into loops and recurses until no part has a
        // repeat.
        var loops = new List<ItemSequence>();
        var seen = new HashSet<int>();
        var repeated = new HashSet<int>();
        foreach (var index in chain) //Find the indices that are repeated at least twice
            if (!seen.Add(index))
                repeated.Add(index);

        // With no repeats the chain is a single ring; a null from BuildRing is skipped.
        if (repeated.Count == 0)
        {
            var loop = GeometryExtensions5.BuildRing(chain.Select(vertex => surface.GetPoints()[vertex]));
            if (loop != null)
                loops.Add(loop);
        }
        else //find a repeated point and split into components
        {
            //Find the first position of the repeated point in the list
            var split = repeated.First();
            var startPosition = -1;
            for (var i = 0; i < chain.Count; i++)
            {
                if (split == chain[i])
                {
                    startPosition = i;
                    break;
                }
            }

            var parts = new List<List<int>>();
            var part = new List<int>();
            var position = startPosition;
            do
            {
                part.Add(chain[position]);
                position = (position + 1) % chain.Count;
                if (chain[position] == split)
                {
                    parts.Add(part);
                    part = new List<int>();
                }
            }
            while (position != startPosition);

            //split into lists
            foreach (var item in parts)
                loops.AddRange(TraceLoops(item, surface));
        }
        return loops;
    }

    /// <summary>
    /// 获取点在三角面上插值得到的顶点(如果存在)
    /// </summary>
    internal static Vector32? FindInterpolatedVertex(IList<Projection> projections, Point2D point)
    {
        // Takes the height from the first projection whose inclusive interpolation returns a
        // value, so where triangles overlap in plan the earlier one wins. Null when the point lies
        // outside all of them.
        double? height = null;
        Vector32? vertex = null;
        //search for the triangle holding the point
        foreach (var projection in projections)
        {
            var value = TriangleGeometry.InterpolateZInclusive(projection, point); if (value.HasValue) { height = value; break; }
        }

        if (!height.HasValue)
            return null;
        vertex = GeometryHelper.ToVector(point, (double)height);
        return vertex;
    }

    /// <summary>
    /// 将点列表插值到三角面上并构成环
    /// </summary>
    internal static ItemSequence ToLoop(IList<Projection> projections, ReadOnlyPointList points)
    {
        // All or nothing: one point off the surface makes the whole loop null.
        var vertices = new List<Vector32>();
        foreach (var point in points)
        {
            var vertex = FindInterpolatedVertex(projections, point); if (vertex == null) return null; //early out
            vertices.Add((Vector32)vertex);
        }
        return GeometryExtensions5.BuildRing(vertices);
    }

    /// <summary>
    /// 用环裁剪线段，并将交点插入环中
    /// </summary>
    /// <param name="keepInside">为 true 时保留环内的线段，否则保留环外的线段</param>
    internal static Tuple<List<LineSegment>, ItemSequence> CutSegmentsAgainstLoop(IReadOnlyList<LineSegment> segments, ItemSequence loop, bool keepInside)
    {
        // Uses the same cutting scheme as SliceByPolygon, but on any list of segments, with
        // keepInside choosing the side that is kept.
        var polygon = GeometryExtensions5.ToPolygon(loop); var bounds = GeometryExtensions5.ToShape(polygon);
        var index = new SegmentIndex2((bounds.GetWidth() + bounds.GetHeight()) / 8d, 25);
        index.AddSites(GeometryExtensions5.GetEdges(polygon)); //add all
        var cutPoints = new List<Vector32>();
        var result = new List<LineSegment>();
        for (var i = 0; i < segments.Count; i++)
        {
            var segment3D = segments[i]; var segment2D = GeometryExtensions3.ProjectTo2D(segment3D);

            //perform a search for a line to line intersect
            var hits = index.FindCandidates(segment2D, true); var startInside = GeometryExtensions5.ContainsPointWithTolerance(polygon, segment2D.Start);
            if (hits.Any())
            {
                var points = new List<Vector32>();
                var distances = new List<double>();
                var length = segment2D.Length(); //length of line
                points.Add(segment3D.start); distances.Add(0); points.Add(segment3D.end); distances.Add(length);//add the first and last of the edge

                foreach (var hit in hits)
                {
                    var hitPoint = hit.Item2;
                    var distance = GeometryHelper.PlanDistance(segment2D.Start, hitPoint);
                    var ratio = distance / length;
                    var height = ratio * segment3D.end.Z + (1 - ratio) * segment3D.start.Z;
                    var cut = GeometryHelper.ToVector(hitPoint, height);

                    cutPoints.Add(cut);

                    for (var j = 1; j < points.Count; j++)//insert in order
                        if (distance < distances[j])
                        {
                            points.Insert(j, cut);
                            distances.Insert(j, distance);
                            break;
                        }
                }
                // Alternating spans begin at the start when its side matches keepInside, otherwise
                // at the first cut. E.g. with keepInside false, a start inside and two hits [s,
                // c1, c2, e], only c1→c2 is kept.
                for (var j = startInside == keepInside ? 0 : 1; j < points.Count - 1; j += 2)
                    result.Add(new LineSegment(points[j], points[j + 1])); //chain together edge points
            }
            else
            {
                // An uncut segment counts as inside only if its start passes the tolerant test and
                // its midpoint passes the strict ContainsPoint test. So a segment that starts on
                // the loop and runs outward is treated as outside.
                var inside = false;
                if (startInside)
                    inside = GeometryExtensions5.ContainsPoint(polygon, GeometryExtensions3.Midpoint(segment2D));
                if (inside == keepInside)
                    result.Add(segment3D); //add uncut segments on the kept side
            }
        }

        {
            //insert the cut points into the boundary
            var boundary = loop.ToList();
            // Cut points are spliced into the loop as in SliceByPolygon, skipping any that match
            // in plan an end of their closest ring edge.
            foreach (var cutPoint in cutPoints)
            {
                var cut2D = GeometryHelper.ToPoint2D(cutPoint);
                var closest = -1; double closestDistance = double.MaxValue;//search for the closest boundary edge
                for (var k = 0; k < boundary.Count; k++)
                {
                    var next = (k + 1) % boundary.Count;
                    var distance = GeometryHelper.PlanDistance(GeometryExtensions3.ProjectPoint(new PointPair2(GeometryHelper.ToPoint2D(boundary[k]), GeometryHelper.ToPoint2D(boundary[next])), cut2D, true), cut2D);
                    if (distance < closestDistance)
                    {
                        closest = k;
                        closestDistance = distance;
                    }
                }
                //check that its a new point - if its at the end of a line thats already there, then we dont want to insert it
                var after = (closest + 1) % boundary.Count;
                if (cut2D != GeometryHelper.ToPoint2D(boundary[closest]) && cut2D != GeometryHelper.ToPoint2D(boundary[after])) //not inserted already at the other end of the line
                    boundary.Insert(closest + 1, cutPoint);
            }
            var ring = GeometryExtensions5.BuildRing(boundary);
            // The returned ring replaces the caller's loop, so later steps see the loop with the
            // cut points included.
            return new Tuple<List<LineSegment>, ItemSequence>(result, ring);
        }
    }
}
