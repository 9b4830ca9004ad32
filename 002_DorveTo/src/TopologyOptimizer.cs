/*
 * Splits, edits and refines a triangulated surface stored as a Surface2, which holds points, edges
 * (GetArcs), faces (GetLines), the edge indices of each face (GetTexts) and the faces of each edge
 * (GetSurfaces). ExtractPolygons drops every face that touches a given boundary segment and passes
 * the rest to BuildPolygons, which uses GroupConnectedFaces to split them into edge-connected
 * pieces. TryFlipEdge replaces one shared edge with the other diagonal of its quadrilateral.
 * OptimizeAsync does the same kind of flip greedily over the whole mesh, always taking the flip
 * that most reduces the vertical gap between an edge midpoint and the valueAt surface, and then
 * rebuilds the faces from the final edge set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal static class TopologyOptimizer {
    /// <summary>
    /// Returns the edge-connected pieces left after removing every face that has an edge matching a
    /// boundary segment. The result is an empty list when no face survives or when the welded mesh
    /// cannot be created.
    /// </summary>
    public static List<Surface2> ExtractPolygons(Surface2 triangles, IReadOnlyList<LineSegment> boundarySegments) {
        // Both the boundary segments and the mesh edges go through NormalizeSegment3D, so they are
        // compared in the same form.
        var boundaryEdges = boundarySegments.Select(P => GeometryExtensions3.NormalizeSegment3D(P)).ToHashSet();

        var edgesInBoundary = new bool[triangles.GetArcs().Count];

        for (int i = 0; i < triangles.GetArcs().Count; i++) {
            var edge = GeometryExtensions3.NormalizeSegment3D(MeshExtensions.GetEdgeSegment(triangles, i));
            if (boundaryEdges.Contains(edge))
                edgesInBoundary[i] = false; //edges lying exactly on a boundary segment are considered to be outside of the boundary
            else {
                edgesInBoundary[i] = true;
            }
        }

        var facesInBoundary = new bool[triangles.GetLines().Count];

        for (int i = 0; i < triangles.GetLines().Count; i++) {
            var face = triangles.GetTexts()[i];

            // A face is kept only when all three of its edges are off the boundary. For example, a
            // triangle with just one edge on a boundary segment is dropped.
            if (edgesInBoundary[face.GetFirst()] && edgesInBoundary[face.GetSecond()] && edgesInBoundary[face.GetThird()])
                facesInBoundary[i] = true;

            else { facesInBoundary[i] = false; }

        }

        var inBoundaryList = new List<Triangle>();

        for (int i = 0; i < triangles.GetLines().Count; i++) {
            if (facesInBoundary[i]) {
                var triangle = MeshExtensions.ResolveTriangleByIndex(triangles, i);
                inBoundaryList.Add(triangle);
            }
        }
        if (inBoundaryList.Count == 0) return new List<Surface2>();
        else {

            // The kept triangles are re-indexed and duplicate vertices are welded. Create can
            // return null, and that case gives an empty list.
            var inBoundary = TriangulationMesh.Create(new IndexedMesh(inBoundaryList).WeldDuplicateVertices());

            if (inBoundary != null)
                return BuildPolygons(inBoundary);
            else {
                return new List<Surface2>();
            }
        }

    }

    /// <summary>
    /// Flips the interior edge matching lineSegment. On success it returns true, puts the rebuilt
    /// mesh in result and sets reason to null. Otherwise it returns false with result set to null
    /// and reason saying why.
    /// </summary>
    public static bool TryFlipEdge(Surface2 triangles, LineSegment lineSegment, out Surface2 result, out FlipStatus? reason) {
        var convertedSegment = GeometryExtensions3.NormalizeSegment3D(lineSegment);
        // Single throws if no edge matches the segment, or if more than one does.
        var edgeIndex = Enumerable.Range(0, triangles.GetArcs().Count).Single(i => GeometryExtensions3.NormalizeSegment3D(MeshExtensions.GetEdgeSegment(triangles, i)) == convertedSegment);
        var faces = triangles.GetSurfaces()[edgeIndex].Values().ToList();

        if (faces.Count < 2) { //the edge must be shared by two triangles
            result = null;
            reason = FlipStatus.TriangleNotFound;
            return false;
        }

        var firstTriangle = MeshExtensions.ResolveTriangleByIndex(triangles, faces[0]);
        var secondTriangle = MeshExtensions.ResolveTriangleByIndex(triangles, faces[1]);

        var start = convertedSegment.start;
        // The apex is the one corner of each triangle that is not an endpoint of the shared edge.
        var firstApex = firstTriangle.GetCorners().Single(v => v != convertedSegment.start && v != convertedSegment.end);
        var end = convertedSegment.end;
        var secondApex = secondTriangle.GetCorners().Single(v => v != convertedSegment.start && v != convertedSegment.end);

        //the edge can only be flipped if its end points lie on both sides of the other diagonal
        var diagonal = new PointPair2(GeometryHelper.ToPoint2D(firstApex), GeometryHelper.ToPoint2D(secondApex));

        // These are the signed distances of the current edge's endpoints from the apex-to-apex
        // line, measured in the XY plane.
        double y1 = GeometryExtensions3.SignedDistanceTo(diagonal, GeometryHelper.ToPoint2D(start));

        double y2 = GeometryExtensions3.SignedDistanceTo(diagonal, GeometryHelper.ToPoint2D(end));

        double tol = 0.01;

        // For example, y1 = 0.5 and y2 = -0.3 lie on opposite sides and are both at least 0.01
        // away, so the flip goes ahead. y1 = 0.005 is too close to the diagonal, and two positive
        // values lie on the same side, so both of those are rejected.
        if ((y1 > 0) == (y2 > 0) || (Math.Abs(y1) < tol || Math.Abs(y2) < tol)) {
            result = null;
            reason = FlipStatus.NotOnBoundary;
            return false;
        }

        // Both new triangles contain the apex-to-apex diagonal, which replaces the old shared
        // edge.
        var newTrian1 = new Triangle(start, firstApex, secondApex);
        var newTrian2 = new Triangle(end, firstApex, secondApex);

        // The two faces are overwritten at their own indices, so every other face keeps its
        // position before the mesh is rebuilt.
        var triangs = MeshExtensions.GetFaceTriangles(triangles).ToList();
        triangs[faces[0]] = newTrian1;
        triangs[faces[1]] = newTrian2;

        var newTriangles = new IndexedMesh(triangs).WeldDuplicateVertices();
        result = TriangulationMesh.Create(newTriangles);
        reason = null;
        return true;
    }

    /// <summary>
    /// Makes one mesh for each group of faces joined through shared edges. Groups whose mesh Create
    /// returns as null are left out.
    /// </summary>
    public static List<Surface2> BuildPolygons(Surface2 triangles) {
        var groups = GroupConnectedFaces(triangles);

        var tri = new List<Surface2>();

        foreach (var group in groups) {
            var trian = new List<Triangle>();
            foreach (var index in group.GetFaces()) {
                var newTrian = MeshExtensions.ResolveTriangleByIndex(triangles, index);
                trian.Add(newTrian);
            }

            var newTriangles = new IndexedMesh(trian).WeldDuplicateVertices();
            var newTriangles2 = TriangulationMesh.Create(newTriangles);
            if (newTriangles2 != null)
                tri.Add(newTriangles2);

        }

        return tri;
    }

    public enum FlipStatus {
        NotOnBoundary = 0,
        TriangleNotFound = 1
    }

    /// <summary>
    /// Holds the face indices of a group together with a set of its edge indices (GetVertices) that
    /// have been seen in only one of its faces so far.
    /// </summary>
    private sealed class FaceGroup {
        private readonly List<int> faces = new List<int>();
        private readonly HashSet<int> vertices = new HashSet<int>();
        public List<int> GetFaces() => faces;
        public HashSet<int> GetVertices() => vertices;

    }

    /// <summary>
    /// Groups faces in one pass over face order. groupOfEdge maps each open edge, one seen by a
    /// single face so far, to the group that owns it. When a later face meets that edge, the edge
    /// is closed, and the face joins that group or merges it with another group.
    /// </summary>
    private static HashSet<FaceGroup> GroupConnectedFaces(Surface2 triangles) {
        var groups = new HashSet<FaceGroup>();
        var groupOfEdge = new FaceGroup[triangles.GetArcs().Count];

        var numTriangles = triangles.GetLines().Count;
        for (int i = numTriangles, k = 0; k < i; k++) {

            var edges = triangles.GetTexts()[k].GetEdges().ToList();
            var none = new List<int>();

            FaceGroup found = null;

            foreach (var edge in edges) {

                var other = groupOfEdge[edge];

                if (other != null) {

                    // Once a second face uses the edge, it is no longer open. It is removed from
                    // the owner's set and unmapped before any merge, so the merged group does not
                    // carry it forward.
                    other.GetVertices().Remove(edge);

                    groupOfEdge[edge] = null;

                    if (found == null) {
                        found = other;
                        found.GetFaces().Add(k);
                    }

                    else if (found != other) {

                        // The face touches two different groups, so `other` is folded into
                        // `found`. Its open edges are then remapped so that later faces reach
                        // `found` directly.
                        found.GetFaces().AddRange(other.GetFaces());
                        found.GetVertices().UnionWith(other.GetVertices());

                        foreach (var v in other.GetVertices()) {
                            groupOfEdge[v] = found;
                        }
                        groups.Remove(other);
                    }
                }

                else {
                    none.Add(edge);
                }

            }
            // No edge of this face was open, so the face starts a new group and all three of its
            // edges become open edges of that group.
            if (found == null) {
                var group = new FaceGroup();

                group.GetFaces().Add(k);
                foreach (var edge in edges) {
                    group.GetVertices().Add(edge);
                    groupOfEdge[edge] = group;
                }

                groups.Add(group);
            }

            else {
                // Edges of this face that no group owned become open edges of the group the face
                // joined.
                foreach (var o in none) {
                    found.GetVertices().Add(o);
                    groupOfEdge[o] = found;
                }
            }

        }

        return groups;
    }

    //Flips edges one by one, always taking the flip that best reduces the height deviation at the edge midpoint
    public static async Task<Surface2> OptimizeAsync(Surface2 triangles, Func<Point2D, Vector32> valueAt, Func<double, Task> progress) {
        // This set keeps every gain ever handed out, so no two candidates can share a priority.
        var heightsUsed = new HashSet<double>();
        // The fixed seed makes the jitter added to tied gains, and so the order of flips, the same
        // on every run.
        var random = new Random(9846312);

        var candidatesByEdge = new Dictionary<int, Candidate>();

        // The comparer sorts by descending gain, so First() is always the flip with the largest
        // error reduction.
        SortedSet<Candidate> sortedSet = new SortedSet<Candidate>(new PriorityComparer());

        // The setup pass reports progress from 0 to 0.4, and the flipping pass reports from 0.4 to
        // 1.
        Func<double, Task> tMapOne = f => progress(f * 0.4);
        Func<double, Task> tMapTwo = f => progress(0.4 + (f * 0.6));

        // These lists are indexed by edge. flippedEdges holds the alternative diagonal, which is
        // null for outline edges. neighbours holds the four other edges of the two faces around
        // the edge. An edge index keeps its identity across flips, while its endpoints in
        // currentEdges change.
        var flippedEdges = new List<Edge2>(triangles.GetArcs().Count);
        var neighbours = new List<List<int>>();

        // Returns null if the quadrilateral fails the same side-and-tolerance test used by
        // TryFlipEdge, or if the alternative does not lower the midpoint error.
        Candidate CreateCandidate(LineSegment current, LineSegment alternative, int edgeIndex) {
            var diagonal = GeometryExtensions3.ProjectTo2D(alternative);
            double startDistance = GeometryExtensions3.SignedDistanceTo(diagonal, GeometryHelper.ToPoint2D(current.start));
            double endDistance = GeometryExtensions3.SignedDistanceTo(diagonal, GeometryHelper.ToPoint2D(current.end));
            double tol = 0.01;

            if ((startDistance > 0d) == (endDistance > 0d) || (Math.Abs(startDistance) < tol || Math.Abs(endDistance) < tol))
                return null;

            var currentMiddle = GeometryExtensions3.Midpoint3D(current);
            // The error is the vertical distance between the edge's 3D midpoint and valueAt
            // evaluated at that midpoint's 2D position.
            double currentError = Math.Abs(valueAt(GeometryHelper.ToPoint2D(currentMiddle)).Z - currentMiddle.Z);
            var alternativeMiddle = GeometryExtensions3.Midpoint3D(alternative);
            double alternativeError = Math.Abs(valueAt(GeometryHelper.ToPoint2D(alternativeMiddle)).Z - alternativeMiddle.Z);

            // For example, a current error of 0.8 and an alternative error of 0.3 give a gain of
            // 0.5. If 0.5 is already taken, tiny random amounts below 1e-05 are added until the
            // value is unused.
            if (alternativeError < currentError) {
                double gain = currentError - alternativeError;
                while (heightsUsed.Contains(gain)) { //priorities must be unique in the sorted set
                    gain += random.NextDouble() * 1e-05;
                }
                heightsUsed.Add(gain);
                return new Candidate(edgeIndex, gain);
            }

            return null;
        }

        for (int j = 0; j < triangles.GetArcs().Count; j++) {
            if (j % 100 == 0) await tMapOne((j / (double)triangles.GetArcs().Count));

            var edge = triangles.GetArcs()[j];

            var v1 = triangles.GetPoints()[edge.Start];
            var v2 = triangles.GetPoints()[edge.End];

            var facesOfEdge = triangles.GetSurfaces()[j].Values().ToList();

            if (facesOfEdge.Count < 2) {
                //edges on the outline of the surface can't be flipped
                flippedEdges.Add(null);
                neighbours.Add(null);
                continue;
            }

            var face1Index = facesOfEdge[0];
            var face2Index = facesOfEdge[1];

            var face1 = triangles.GetLines()[face1Index];
            var face2 = triangles.GetLines()[face2Index];

            var contour1 = triangles.GetTexts()[face1Index];
            var contour2 = triangles.GetTexts()[face2Index];

            neighbours.Add(CollectNeighbours(contour1, contour2, j));

            // This is the diagonal joining the two apexes, found by taking the vertex of each face
            // that is not on the edge.
            var x = FindOppositeEdge(face1, face2, edge);

            flippedEdges.Add(x);

            var firstPointVector = new LineSegment(v1, v2);
            var secondPointVector = new LineSegment(triangles.GetPoints()[x.Start], triangles.GetPoints()[x.End]);

            var candidate = CreateCandidate(firstPointVector, secondPointVector, j);

            if (candidate != null) {
                sortedSet.Add(candidate);

                candidatesByEdge.Add(candidate.GetEdgeIndex(), candidate);
            }
        }

        // The initial count is the base for the progress fraction.
        double numberOfCandidates = sortedSet.Count;
        var j2 = 0;

        var lastUpdated = 0d;

        var currentEdges = triangles.GetArcs().ToList();

        // Each pass applies the best remaining flip, updates the neighbour and alternative data of
        // the four surrounding edges, and then re-scores those edges.
        while (sortedSet.Any()) {
            var closest = sortedSet.First();
            sortedSet.Remove(closest);
            candidatesByEdge.Remove(closest.GetEdgeIndex());
            j2++;

            if (j2 >= 100) {

                // New candidates can make the queue grow, so this fraction can fall. Only
                // increases are reported, which keeps the reported progress moving forward.
                var currentProportion = 1d - (sortedSet.Count / numberOfCandidates);
                if (currentProportion > lastUpdated) {
                    lastUpdated = currentProportion;
                    await tMapTwo(currentProportion);
                }
                j2 = 0;
            }

            // The edge index now holds the new diagonal, and its alternative becomes the old one,
            // because the quadrilateral around it is unchanged.
            var oldEdge = currentEdges[closest.GetEdgeIndex()];
            var newEdge = flippedEdges[closest.GetEdgeIndex()];

            currentEdges[closest.GetEdgeIndex()] = newEdge;
            flippedEdges[closest.GetEdgeIndex()] = oldEdge;

            // Take quad A,B,C,D with the old diagonal AC and the new diagonal BD. For the edge AB,
            // the edge BC was a face neighbour and is now swapped out for DA. AB's alternative
            // C–E, where E is the apex beyond AB, becomes D–E.
            var changedForNext = neighbours[closest.GetEdgeIndex()];
            foreach (var changedOne in changedForNext) {
                var last = flippedEdges[changedOne];
                if (last != null) {
                    int? spikesInTheSame = null;
                    int? adjacent = null;
                    int? nonAdjacent = null;

                    var newNeighbours = neighbours[changedOne].ToHashSet();
                    var changedEdge = currentEdges[changedOne];

                    // Among the other three quad edges, exactly one must already be a neighbour
                    // (the "spike", BC), one must share a vertex with this edge (DA), and one must
                    // share none (CD). Any other pattern throws.
                    foreach (var nonupdated in changedForNext) {
                        if (nonupdated == changedOne) continue;
                        if (newNeighbours.Contains(nonupdated)) {
                            if (spikesInTheSame.HasValue) throw new Exception("Two spike same");

                            spikesInTheSame = nonupdated;
                        }

                        else {
                            var ok = currentEdges[nonupdated];

                            if (changedEdge.Start == ok.Start || changedEdge.Start == ok.End || changedEdge.End == ok.Start || changedEdge.End == ok.End) {
                                if (adjacent.HasValue)
                                    throw new Exception("Two adjacent");
                                adjacent = nonupdated;
                            }
                            else {
                                if (nonAdjacent.HasValue)
                                    throw new Exception("NA");

                                nonAdjacent = nonupdated;
                            }
                        }
                    }

                    // The index of the flipped edge is already in this list and still belongs
                    // there, so only the spike is swapped for the adjacent edge.
                    newNeighbours.Remove(spikesInTheSame.Value);

                    newNeighbours.Add(adjacent.Value);

                    neighbours[changedOne] = newNeighbours.ToList();

                    // The old alternative meets the quadrilateral at one vertex, sharedVertex (C
                    // in the example). nonConnected is its far end, E.
                    var quadVertices = new HashSet<int>(4);
                    quadVertices.Add(oldEdge.Start);
                    quadVertices.Add(oldEdge.End);

                    quadVertices.Add(newEdge.Start);
                    quadVertices.Add(newEdge.End);

                    int sharedVertex;
                    int nonConnected;

                    if (quadVertices.Contains(last.Start)) {
                        sharedVertex = last.Start;
                        nonConnected = last.End;
                    }

                    else if (quadVertices.Contains(last.End)) {
                        sharedVertex = last.End;
                        nonConnected = last.Start;
                    }

                    else
                        throw new Exception("Last not connected");

                    // This is the quad vertex that is neither an endpoint of this edge nor the old
                    // shared vertex, which is the new apex on this side (D).
                    var unUpdated = quadVertices.First(i => i != changedEdge.Start && i != changedEdge.End && i != sharedVertex);

                    flippedEdges[changedOne] = new Edge2(unUpdated, nonConnected);
                }
            }

            // The flipped edge itself is not re-queued. With the same valueAt results, flipping it
            // back would raise the error, so CreateCandidate would return null.
            foreach (var changedOne in changedForNext) {
                if (candidatesByEdge.TryGetValue(changedOne, out var value)) { //the old candidate is outdated
                    candidatesByEdge.Remove(changedOne);
                    sortedSet.Remove(value);
                }

                var s1 = currentEdges[changedOne];
                var s2 = flippedEdges[changedOne];

                if (s2 != null) {
                    var newFirstPointVector = new LineSegment(triangles.GetPoints()[s1.Start], triangles.GetPoints()[s1.End]);
                    var newSecondPointVector = new LineSegment(triangles.GetPoints()[s2.Start], triangles.GetPoints()[s2.End]);

                    var newCandidate = CreateCandidate(newFirstPointVector, newSecondPointVector, changedOne);
                    if (newCandidate != null) {
                        sortedSet.Add(newCandidate);
                        candidatesByEdge.Add(newCandidate.GetEdgeIndex(), newCandidate);
                    }
                }
            }
        }

        // Each interior edge yields its two faces, made from the edge plus each endpoint of its
        // alternative diagonal. SortedTriple makes the same face equal no matter which of its
        // edges produced it, so the HashSet keeps one copy of each face.
        var faces = new HashSet<SortedTriple>();
        for (int j = 0; j < currentEdges.Count; j++) {
            var dic = currentEdges[j];
            var to = flippedEdges[j];

            if (to != null) {
                faces.Add(new SortedTriple(dic.Start, dic.End, to.Start));
                faces.Add(new SortedTriple(dic.Start, dic.End, to.End));
            }
        }

        // If building the mesh throws, the input mesh is returned unchanged.
        try {
            var triMesh = faces.Select(o => new LineRecord(o.GetFirst(), o.GetSecond(), o.GetThird())).ToList();
            var mesh = new IndexedMesh(triangles.GetPoints(), triMesh);

            var converted = TriangulationMesh.Create(mesh);

            return converted;
        }

        catch (Exception) {
            return triangles;
        }
    }

    //The edges of both triangles, except the shared edge itself
    private static List<int> CollectNeighbours(Contour3 first, Contour3 second, int sharedEdge) {
        // For two faces that share only this edge, the result has four indices, which is what the
        // neighbour update in OptimizeAsync expects.
        return first.GetEdges().Concat(second.GetEdges()).Where(e => e != sharedEdge).ToList();
    }

    //The other diagonal of the quadrilateral formed by the two triangles sharing the edge
    private static Edge2 FindOppositeEdge(LineRecord index, LineRecord predifined, Edge2 triangleToUpdate) {
        var tri = new HashSet<int>(); //helper set
        tri.Add(triangleToUpdate.Start);
        tri.Add(triangleToUpdate.End);

        // Both calls test against the endpoints of the same edge, so the result joins the two
        // apexes.
        return new Edge2(FindOppositeVertex(index, ref tri), FindOppositeVertex(predifined, ref tri));
    }

    /// <summary>
    /// Returns the one vertex of the face that is not in the set, while the face's other two
    /// vertices are in it. In any other case it throws.
    /// </summary>
    private static int FindOppositeVertex(LineRecord index, ref HashSet<int> alreadySetV) {
        if (!alreadySetV.Contains(index.VertexAIndex) && alreadySetV.Contains(index.VertexBIndex) && alreadySetV.Contains(index.VertexCIndex)) return index.VertexAIndex;

        else if (!alreadySetV.Contains(index.VertexBIndex) && alreadySetV.Contains(index.VertexAIndex) && alreadySetV.Contains(index.VertexCIndex)) return index.VertexBIndex;

        else if (!alreadySetV.Contains(index.VertexCIndex) && alreadySetV.Contains(index.VertexAIndex) && alreadySetV.Contains(index.VertexBIndex)) return index.VertexCIndex;

        throw new ArgumentException("Point off");
    }

    /// <summary>
    /// Holds an edge index and its gain. The gain is fixed once created, so a stale candidate has
    /// to be removed and replaced rather than updated.
    /// </summary>
    private sealed class Candidate {
        private readonly int edgeIndex;
        private readonly double priority;

        public Candidate(int edgeIndex, double priority) {
            this.edgeIndex = edgeIndex;
            this.priority = priority;
        }

        public int GetEdgeIndex() => edgeIndex;
        public double GetPriority() => priority;
    }

    private sealed class PriorityComparer : IComparer<Candidate> {
        /// <summary>
        /// Equal priorities compare as 0, which SortedSet treats as the same element. That is why
        /// OptimizeAsync keeps gains unique.
        /// </summary>
        int IComparer<Candidate>.Compare(Candidate x, Candidate y) {
            if (x.GetPriority() > y.GetPriority())
                return -1; //higher priorities come first
            if (x.GetPriority() == y.GetPriority())
                return 0;
            return 1;
        }
    }

    private struct SortedTriple {
        private readonly int first;
        private readonly int second;
        private readonly int third;

        /// <summary>
        /// The three indices are stored in ascending order, so for example (7, 2, 5) and (5, 7, 2)
        /// give equal values.
        /// </summary>
        public SortedTriple(int v1, int v2, int v3) {
            var values = new List<int>(3);
            values.Add(v1);
            values.Add(v2);
            values.Add(v3);
            values.Sort();
            first = values[0];
            second = values[1];
            third = values[2];
        }

        public readonly int GetFirst() => first;
        public readonly int GetSecond() => second;
        public readonly int GetThird() => third;
    }
}
