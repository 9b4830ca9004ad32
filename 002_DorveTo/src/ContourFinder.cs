/*
 * Digitizes the bottom relief of a surface into a triangle mesh, adding a point wherever the mesh
 * strays from the raster elevation source by more than a requested error. RunMovementAsync first
 * densifies the traced outline and rebuilds the surface from it, then indexes the faces by key and
 * by vertex. It then loops, alternately hunting the largest deviation above and below any face,
 * refining that spot on a finer grid and inserting it when the error is exceeded. InsertPoint
 * splits the face in three, and LegalizeFace flips edges to restore the Delaunay property. Every
 * inserted point and progress value goes out through the caller's callbacks, and analytics are
 * posted at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Resources;

/// <summary>
/// This class provides an automated service for digitizing the bathymetry of a <see cref="Surface2"/>.
/// </summary>
internal sealed class ContourFinder : IMovementRunner
{
    /// <summary>
    /// A reference to the application's <see cref="IUnitSettings2"/>.
    /// </summary>
    private readonly IUnitSettings2 measurementSystemProvider;

    /// <summary>
    /// A reference to the application's <see cref="IPagedSource"/>.
    /// </summary>
    private readonly IPagedSource envelopeRasterInterpolatorFactory;

    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="MeasurementSystemProvider">
    /// A reference to the application's <see cref="IUnitSettings2"/>.
    /// </param>
    /// <param name="EnvelopeRasterInterpolatorFactory">
    /// A reference to the application's <see cref="IPagedSource"/>.
    /// </param>
    public ContourFinder(
        IUnitSettings2 MeasurementSystemProvider,
        IPagedSource EnvelopeRasterInterpolatorFactory)
    {
        this.measurementSystemProvider = MeasurementSystemProvider;
        this.envelopeRasterInterpolatorFactory = EnvelopeRasterInterpolatorFactory;
    }

    #region Interface IMovementRunner
    /// <summary>
    /// Asynchronously digitize the given <see cref="Surface2"/> 
    /// <paramref name="NavigableContoured"/>'s mesh bathymetry.
    /// </summary>
    /// <remarks>
    /// The service shouldn't make any changes to the <see cref="Surface2"/> 
    /// <paramref name="NavigableContoured"/> directly. Instead, updated data should be provided 
    /// through the <paramref name="AfterNewElementInsertedAsync"/> and 
    /// <paramref name="AfterProgressUpdatedAsync"/> methods.
    /// </remarks>
    /// <param name="NavigableContoured">
    /// The <see cref="Surface2"/> for which the bathymetry will be digitized.
    /// </param>
    /// <param name="MaximumDigitizationError">
    /// The maximum digitization error (i.e. the maximum deviation from the true elevation). Specified in 
    /// the currently selected <see cref="LengthUnit"/> in the <see cref="IUnitSettings2"/>.
    /// </param>
    /// <param name="AfterNewElementInsertedAsync">
    /// The action to perform when a new element is inserted in the mesh.
    /// </param>
    /// <param name="AfterProgressUpdatedAsync">
    /// The action to perform when an update to the progress of the algorithm has been determined.
    /// The argument provides the current progress as a fraction between 0 and 1.
    /// </param>
    /// <returns>An awaitable <see cref="Task"/>.</returns>
    async Task IMovementRunner.RunMovementAsync(
        Surface2 NavigableContoured,
        double MaximumDigitizationError,
        Func<Vector32, Task> AfterNewElementInsertedAsync,
        Func<double, Task> AfterProgressUpdatedAsync)
    {
        // Taken before any work so that the reported operation time covers the outline, the
        // refinement loop and the final area computation.
        DateTime digitizationStartTime = DateTime.UtcNow;
        int elementCount = 0;
        // The outline is the starting set of points, and each one is reported to the caller below
        // before any interior point is.
        ItemSequence outline = MeshExtensions.TraceOutline(NavigableContoured).GetLeader();

        UnitSet selectedUnitSet = this.measurementSystemProvider.GetUnitSetOrDefault();

        // Converts a fixed 0.03 m into the user's selected length unit. This value is the finest
        // sampling step used anywhere in the search, so sampling density does not depend on which
        // unit is chosen.
        double linearDistanceProcessingTolerance = MeasurementSystemHelper.ConvertTo(
            LengthUnit.Meter,
            selectedUnitSet.LengthUnit,
            0.03);

        // The source is disposed once the refinement loop ends, so every sampling call must happen
        // inside this block.
        using (IMeasurementSource btmEnvelopeInterpolator = 
            this.envelopeRasterInterpolatorFactory.GetItemAt(null, 400))
        {
            // Refinement stops once the step is no longer above this value. The extra 0.001 keeps
            // a step clamped to exactly the tolerance from running yet another pass.
            double minimumRefinementStep = linearDistanceProcessingTolerance + 0.001;
            // A face is refined only when its coarse deviation reaches 80% of the allowed error.
            // The coarse grid can miss the true peak, so a face below the limit may still exceed
            // it after the finer search.
            double minimumSamplingResolution = 0.8 * MaximumDigitizationError;

            // Densifies the outline so that elevations sampled along it stay within the maximum
            // error.
            outline = Interpolator.Interpolate(
                outline,
                linearDistanceProcessingTolerance,
                (x, y) => btmEnvelopeInterpolator.ComputeRangeValue(x, y),
                MaximumDigitizationError,
                null,
                null);

            // Each outline point is reported and counted before the mesh is built, so the caller
            // receives the boundary first.
            foreach (Vector32 outlinePoint in outline)
            {
                await AfterNewElementInsertedAsync(outlinePoint);
                elementCount++;
            }

            // Rebuilds the surface from its own points plus the densified outline. This reassigns
            // only the local parameter, and the caller's reference stays as it was.
            NavigableContoured = ContourBuilder.BuildShape(
                NavigableContoured.GetPoints(),
                new List<LineSegment>(),
                outline,
                null);

            // A working copy of the vertex list. InsertPoint appends to it, so the index of a new
            // vertex is always the list count before the append.
            List<Vector32> vertices = NavigableContoured.GetPoints().ToList();
            // The two dictionaries must always list the same faces. facesByKey drives the search,
            // while facesByVertex answers neighbour queries, and AddFace and RemoveFace update
            // both together.
            IDictionary<string, TriangleFace> facesByKey = new Dictionary<string, TriangleFace>();
            IDictionary<int, HashSet<TriangleFace>> facesByVertex = new Dictionary<int, HashSet<TriangleFace>>();

            // Each index triple of the rebuilt surface becomes a face with its planar projection.
            // Deviation samples are filled in lazily by the main loop.
            foreach (LineRecord indices in NavigableContoured.GetLines())
            {
                string key = BuildFaceKey(indices);
                Projection projection = new Projection(MeshExtensions.ResolveTriangle(NavigableContoured, indices));
                TriangleFace face = new TriangleFace(key, indices, projection);
                AddFace(facesByKey, facesByVertex, face);
            }

            // Progress runs from 0.05 and moves toward nextProgress, the target for the current
            // search phase.
            double progress = 0.05;
            double nextProgress = 0.15;
            // The loop alternates between two phases: hunting the point farthest above the faces
            // (maximum) and the point farthest below (minimum). It ends only when both phases
            // converge without any insertion in between.
            bool searchMaximum = true;
            bool maximumConverged = false;
            bool minimumConverged = false;

            while (!maximumConverged || !minimumConverged)
            {
                TriangleFace worstFace = null;
                // The sentinel is the opposite extreme, so any real sampled deviation replaces it.
                // A face whose sample stayed at the same sentinel is never picked.
                double worstDeviation = searchMaximum ? double.MinValue : double.MaxValue;

                foreach (TriangleFace face in facesByKey.Values)
                {
                    // Faces are sampled only while they hold no max point. Faces made by
                    // InsertPoint or LegalizeFace start empty, so after an insertion only the
                    // changed region is sampled again.
                    if (!face.GetMaxPoint().HasValue)
                    {
                        // The step aims at about 2000 samples per projected area. For example, an
                        // area of 2000 gives a step of 1, an area of 20 gives about 0.1, and the
                        // step is never finer than the tolerance.
                        double areaStep = Math.Sqrt(GetProjectedArea(face.GetProjection()) / 2000.0);
                        double faceSamplingStep = Math.Max(linearDistanceProcessingTolerance, areaStep);
                        (Vector32 maxPoint, double maxDeviation, Vector32 minPoint, double minDeviation) = SampleDeviation(
                            btmEnvelopeInterpolator,
                            face.GetProjection(),
                            face.GetProjection().GetBounds(),
                            faceSamplingStep,
                            linearDistanceProcessingTolerance);
                        // The step is stored with the samples because refinement starts from it.
                        face.SetSamples(maxPoint, maxDeviation, minPoint, minDeviation, faceSamplingStep);
                    }

                    if (searchMaximum)
                    {
                        if (face.GetMaxDeviation() > worstDeviation)
                        {
                            worstDeviation = face.GetMaxDeviation().Value;
                            worstFace = face;
                        }
                    }
                    else
                    {
                        if (face.GetMinDeviation() < worstDeviation)
                        {
                            worstDeviation = face.GetMinDeviation().Value;
                            worstFace = face;
                        }
                    }
                }

                // Inside a phase, progress closes 1% of the remaining gap to nextProgress on each
                // pass. For example, 0.05 becomes 0.051 when the target is 0.15, so it approaches
                // the target but never reaches it.
                await AfterProgressUpdatedAsync(progress);
                progress += 0.01 * (nextProgress - progress);

                bool converged = false;
                // worstFace stays null when no face produced a usable sample. That case, like a
                // worst deviation under 80% of the allowed error, ends the current phase.
                if (worstFace != null && Math.Abs(worstDeviation) >= minimumSamplingResolution)
                {
                    // The face's coarse step serves both as the first search radius and as the
                    // step that gets divided.
                    double samplingStep = worstFace.GetSamplingStep().Value;
                    Vector32 candidate;
                    double candidateDeviation;
                    if (searchMaximum)
                    {
                        candidate = worstFace.GetMaxPoint().Value;
                        candidateDeviation = worstFace.GetMaxDeviation().Value;
                    }
                    else
                    {
                        candidate = worstFace.GetMinPoint().Value;
                        candidateDeviation = worstFace.GetMinDeviation().Value;
                    }

                    // A step equal to the tolerance means the coarse sampling was already as fine
                    // as allowed, so no local search is done.
                    if (samplingStep != linearDistanceProcessingTolerance)
                    {
                        // Each pass samples a square around the current candidate, with a radius
                        // equal to the previous step and a step eight times finer. With a
                        // tolerance of 0.03 and a start step of 1.0, the steps go 0.125, then
                        // 0.03125, then 0.03, where the loop stops.
                        while (samplingStep > minimumRefinementStep)
                        {
                            double searchRadius = samplingStep;
                            samplingStep = Math.Max(linearDistanceProcessingTolerance, samplingStep / 8.0);
                            Rectangle2 searchArea = new Rectangle2(
                                candidate.X - searchRadius,
                                candidate.Y - searchRadius,
                                candidate.X + searchRadius,
                                candidate.Y + searchRadius);
                            (Vector32 refinedMaxPoint, double refinedMaxDeviation, Vector32 refinedMinPoint, double refinedMinDeviation) = SampleDeviation(
                                btmEnvelopeInterpolator,
                                worstFace.GetProjection(),
                                searchArea,
                                samplingStep,
                                linearDistanceProcessingTolerance);
                            // Only a strictly better deviation in the current phase's direction
                            // replaces the candidate, so the coarse result is kept when refinement
                            // finds nothing worse.
                            if (searchMaximum)
                            {
                                if (refinedMaxDeviation > candidateDeviation)
                                {
                                    candidateDeviation = refinedMaxDeviation;
                                    candidate = refinedMaxPoint;
                                }
                            }
                            else if (refinedMinDeviation < candidateDeviation)
                            {
                                candidateDeviation = refinedMinDeviation;
                                candidate = refinedMinPoint;
                            }
                        }
                    }

                    // The refined deviation must exceed the full allowed error, not the 80% gate,
                    // before a point is added.
                    if (Math.Abs(candidateDeviation) > MaximumDigitizationError)
                    {
                        await AfterNewElementInsertedAsync(candidate);
                        elementCount++;
                        // The candidate is inserted into worstFace, the face it was sampled over.
                        InsertPoint(vertices, facesByKey, facesByVertex, candidate, worstFace);
                        // Any insertion changes the mesh, so both phases must be confirmed again.
                        // The current phase keeps searching, because searchMaximum is only flipped
                        // on convergence.
                        maximumConverged = false;
                        minimumConverged = false;
                    }
                    else
                    {
                        converged = true;
                    }
                }
                else
                {
                    converged = true;
                }

                // Convergence ends the current phase. It flips to the other phase and sets a new
                // progress target 20% of the way from the current progress to 1. For example, from
                // 0.15 the next target is 0.32.
                if (converged)
                {
                    if (searchMaximum)
                    {
                        maximumConverged = true;
                    }
                    else
                    {
                        minimumConverged = true;
                    }

                    searchMaximum = !searchMaximum;
                    progress = nextProgress;
                    nextProgress = progress + 0.2 * (1.0 - progress);
                    await AfterProgressUpdatedAsync(progress);
                }
            }
        }

        // Elapsed wall-clock time in milliseconds for the analytics event.
        TimeSpan ts = DateTime.UtcNow - digitizationStartTime;
        double ms = ts.TotalMilliseconds;

        // The error and area are converted from the user's units to meters and square meters, so
        // analytics values are comparable across unit settings.
        double convertedMaximumDigitizationError = MeasurementSystemHelper.ConvertTo(
            this.measurementSystemProvider.GetUnitSetOrDefault().LengthUnit,
            LengthUnit.Meter,
            MaximumDigitizationError);

        // NavigableContoured here is the surface rebuilt from the outline, not the refined mesh
        // held in the local dictionaries.
        double convertedTotalArea = MeasurementSystemHelper.ConvertTo(
            this.measurementSystemProvider.GetUnitSetOrDefault().AreaUnit,
            AreaUnit.SquareMeter,
            MeshExtensions.ComputeSurfaceArea(NavigableContoured));

        // Post analytics data
        MetricEntry<double> maxErrorProperty = new MetricEntry<double> { Name = R.AnalyticsProperty_MaxError };
        maxErrorProperty.SetValue(convertedMaximumDigitizationError);

        MetricEntry<int> elementCountProperty = new MetricEntry<int> { Name = R.AnalyticsProperty_ElementCount };
        elementCountProperty.SetValue(elementCount);

        MetricEntry<double> totalAreaProperty = new MetricEntry<double> { Name = R.AnalyticsProperty_TotalArea };
        totalAreaProperty.SetValue(convertedTotalArea);

        MetricEntry<double> operationTimeProperty = new MetricEntry<double> { Name = R.AnalyticsProperty_OperationTime };
        operationTimeProperty.SetValue(ms);

        // Reports the digitization event with its four measurements and the start time captured at
        // the beginning.
        HostBridge.BeginSession(
            R.Event_Automatic3DBathymetryDigitization_Name,
            string.Empty, 
            ApplicationInfo.Application,
            digitizationStartTime,
            new List<IReportEntry>
            {
                (IReportEntry)maxErrorProperty,
                (IReportEntry)elementCountProperty,
                (IReportEntry)totalAreaProperty,
                (IReportEntry)operationTimeProperty,
            },
            false);
    }
    #endregion

    /// <summary>
    /// Inserts a point into the given face, splitting it in three and restoring the Delaunay property.
    /// </summary>
    private static void InsertPoint(
        List<Vector32> vertices,
        IDictionary<string, TriangleFace> facesByKey,
        IDictionary<int, HashSet<TriangleFace>> facesByVertex,
        Vector32 point,
        TriangleFace face)
    {
        // The new point's index is the current count, so it must be read before the point is
        // appended.
        int pointIndex = vertices.Count;
        vertices.Add(point);
        // The split face is removed first so that the three new faces can be added without the old
        // one still sitting in the vertex sets.
        RemoveFace(facesByKey, facesByVertex, face);

        // The three faces fan out from the new point to each edge of the old face. This assumes
        // the point lies inside that face, which the sampling ensures by keeping only positions
        // inside the projection.
        LineRecord firstIndices = new LineRecord(face.GetIndices().VertexAIndex, face.GetIndices().VertexBIndex, pointIndex);
        LineRecord secondIndices = new LineRecord(face.GetIndices().VertexBIndex, face.GetIndices().VertexCIndex, pointIndex);
        LineRecord thirdIndices = new LineRecord(face.GetIndices().VertexCIndex, face.GetIndices().VertexAIndex, pointIndex);

        TriangleFace firstFace = CreateFace(vertices, firstIndices);
        TriangleFace secondFace = CreateFace(vertices, secondIndices);
        TriangleFace thirdFace = CreateFace(vertices, thirdIndices);

        AddFace(facesByKey, facesByVertex, firstFace);
        AddFace(facesByKey, facesByVertex, secondFace);
        AddFace(facesByKey, facesByVertex, thirdFace);

        // The three new faces share the new point's edges with each other. Marking those pairs as
        // checked keeps LegalizeFace from flipping the fresh internal edges, so only the old outer
        // edges are tested.
        IDictionary<string, HashSet<string>> checkedPairs = new Dictionary<string, HashSet<string>>();
        MarkPairChecked(checkedPairs, firstFace.Key, secondFace.Key);
        MarkPairChecked(checkedPairs, firstFace.Key, thirdFace.Key);
        MarkPairChecked(checkedPairs, secondFace.Key, thirdFace.Key);

        // Each new face is legalized against its outer neighbour. A face already removed by an
        // earlier flip is skipped at the start of LegalizeFace.
        LegalizeFace(vertices, facesByKey, facesByVertex, checkedPairs, firstFace);
        LegalizeFace(vertices, facesByKey, facesByVertex, checkedPairs, secondFace);
        LegalizeFace(vertices, facesByKey, facesByVertex, checkedPairs, thirdFace);
    }

    /// <summary>
    /// Flips the edges between the given face and its neighbours where they are not locally Delaunay.
    /// </summary>
    private static void LegalizeFace(
        List<Vector32> vertices,
        IDictionary<string, TriangleFace> facesByKey,
        IDictionary<int, HashSet<TriangleFace>> facesByVertex,
        IDictionary<string, HashSet<string>> checkedPairs,
        TriangleFace face)
    {
        // An earlier flip in the same insertion may have replaced this face. Its stale object is
        // then ignored.
        if (!facesByKey.ContainsKey(face.Key))
        {
            return;
        }

        // GetNeighbours returns a new list, so removing and adding faces below does not disturb
        // this iteration.
        foreach ((TriangleFace neighbour, int sharedA, int sharedB) in GetNeighbours(facesByVertex, face))
        {
            if (IsPairChecked(checkedPairs, face.Key, neighbour.Key))
            {
                continue;
            }

            // The neighbour may have been removed by a flip made while legalizing another face.
            if (facesByKey.ContainsKey(neighbour.Key))
            {
                // These are the two vertices off the shared edge, whose angles decide the Delaunay
                // test.
                int faceOpposite = GetOppositeVertex(face, sharedA, sharedB);
                int neighbourOpposite = GetOppositeVertex(neighbour, sharedA, sharedB);

                if (!IsLocallyDelaunay(face, faceOpposite, neighbour, neighbourOpposite))
                {
                    // A flip swaps the shared diagonal. Both faces are removed, and two faces are
                    // created on the other diagonal, which joins the two opposite vertices.
                    RemoveFace(facesByKey, facesByVertex, face);
                    RemoveFace(facesByKey, facesByVertex, neighbour);

                    LineRecord firstIndices = new LineRecord(faceOpposite, sharedA, neighbourOpposite);
                    TriangleFace firstFace = CreateFace(vertices, firstIndices);
                    LineRecord secondIndices = new LineRecord(faceOpposite, neighbourOpposite, sharedB);
                    TriangleFace secondFace = CreateFace(vertices, secondIndices);

                    // A face with the same sorted key may already exist. It is then left in place
                    // rather than added twice, because Dictionary.Add would throw.
                    if (!facesByKey.ContainsKey(firstFace.Key))
                    {
                        AddFace(facesByKey, facesByVertex, firstFace);
                    }

                    if (!facesByKey.ContainsKey(secondFace.Key))
                    {
                        AddFace(facesByKey, facesByVertex, secondFace);
                    }

                    // The two faces from the flip share the new diagonal, which is legal by
                    // construction, so that pair is never tested again.
                    MarkPairChecked(checkedPairs, firstFace.Key, secondFace.Key);
                    LegalizeFace(vertices, facesByKey, facesByVertex, checkedPairs, firstFace);
                    LegalizeFace(vertices, facesByKey, facesByVertex, checkedPairs, secondFace);
                    // This face no longer exists after the flip, so its remaining neighbours are
                    // not processed. The recursive calls on the new faces take over.
                    return;
                }
                else
                {
                    // Records a passing edge so that it is not tested again from the neighbour's
                    // side.
                    MarkPairChecked(checkedPairs, face.Key, neighbour.Key);
                }
            }
        }
    }

    /// <summary>
    /// Returns the vertex of the face that is not one of the two given vertices.
    /// </summary>
    private static int GetOppositeVertex(TriangleFace face, int firstVertex, int secondVertex)
    {
        // Nothing checks that the face holds both given vertices. When neither A nor B qualifies,
        // C is returned.
        if (face.GetIndices().VertexAIndex != firstVertex && face.GetIndices().VertexAIndex != secondVertex)
        {
            return face.GetIndices().VertexAIndex;
        }

        if (face.GetIndices().VertexBIndex != firstVertex && face.GetIndices().VertexBIndex != secondVertex)
        {
            return face.GetIndices().VertexBIndex;
        }

        return face.GetIndices().VertexCIndex;
    }

    /// <summary>
    /// Determines whether the shared edge of two faces satisfies the Delaunay condition.
    /// </summary>
    private static bool IsLocallyDelaunay(TriangleFace face, int faceOpposite, TriangleFace neighbour, int neighbourOpposite)
    {
        // The edge is legal when the angles opposite it sum to 180 degrees or less. For example,
        // 100 + 70 = 170 keeps the edge, while 110 + 80 = 190 flips it. An exact 180 is kept,
        // which stops cocircular points from flipping back and forth.
        double faceAngle = GetAngleAtVertex(face, faceOpposite);
        double neighbourAngle = GetAngleAtVertex(neighbour, neighbourOpposite);
        return faceAngle + neighbourAngle <= 180.0;
    }

    /// <summary>
    /// Returns the interior angle of the face at the given vertex, in degrees.
    /// </summary>
    private static double GetAngleAtVertex(TriangleFace face, int vertexIndex)
    {
        Point2D corner;
        Point2D first;
        Point2D second;

        // The projection's vertices A, B and C are taken to match the face's index slots A, B and
        // C in that order, which CreateFace keeps by building the triangle in index order.
        if (face.GetIndices().VertexAIndex == vertexIndex)
        {
            corner = GeometryHelper.ToPoint2D(face.GetProjection().GetVertexA());
            first = GeometryHelper.ToPoint2D(face.GetProjection().GetVertexB());
            second = GeometryHelper.ToPoint2D(face.GetProjection().GetVertexC());
        }
        else if (face.GetIndices().VertexBIndex == vertexIndex)
        {
            corner = GeometryHelper.ToPoint2D(face.GetProjection().GetVertexB());
            first = GeometryHelper.ToPoint2D(face.GetProjection().GetVertexA());
            second = GeometryHelper.ToPoint2D(face.GetProjection().GetVertexC());
        }
        else if (face.GetIndices().VertexCIndex == vertexIndex)
        {
            corner = GeometryHelper.ToPoint2D(face.GetProjection().GetVertexC());
            first = GeometryHelper.ToPoint2D(face.GetProjection().GetVertexA());
            second = GeometryHelper.ToPoint2D(face.GetProjection().GetVertexB());
        }
        else
        {
            // A vertex that is not part of the face is an error. The message is built from a
            // resolved format string with the vertex and the face indices.
            throw new ArgumentException(string.Format(StringResolver.ResolveString(-1973153935), vertexIndex, face.GetIndices()));
        }

        // The interior angle is the angle between the two edge vectors leaving the corner,
        // converted to degrees.
        Vector2D toFirst = GeometryHelper.VectorBetween(corner, first);
        Vector2D toSecond = GeometryHelper.VectorBetween(corner, second);
        return VectorMath.AngleBetween(toFirst, toSecond).ToDegrees();
    }

    /// <summary>
    /// Returns the faces sharing an edge with the given face, together with the shared vertices.
    /// </summary>
    private static List<Tuple<TriangleFace, int, int>> GetNeighbours(
        IDictionary<int, HashSet<TriangleFace>> facesByVertex,
        TriangleFace face)
    {
        // Two faces are neighbours when both appear in the vertex sets of the same two corners of
        // this face, meaning they share that edge.
        List<Tuple<TriangleFace, int, int>> neighbours = new List<Tuple<TriangleFace, int, int>>();
        // The indexer throws for a vertex that has no set. AddFace creates a set for every vertex
        // it sees.
        HashSet<TriangleFace> facesAtA = facesByVertex[face.GetIndices().VertexAIndex];
        HashSet<TriangleFace> facesAtB = facesByVertex[face.GetIndices().VertexBIndex];
        HashSet<TriangleFace> facesAtC = facesByVertex[face.GetIndices().VertexCIndex];

        foreach (TriangleFace candidate in facesAtA)
        {
            if (!ReferenceEquals(candidate, face))
            {
                // A candidate is reported for edge AB when it touches B, otherwise for edge AC
                // when it touches C. A face touching A, B and C would be the same triangle, so at
                // most one edge is recorded for it.
                if (facesAtB.Contains(candidate))
                {
                    neighbours.Add(new Tuple<TriangleFace, int, int>(candidate, face.GetIndices().VertexAIndex, face.GetIndices().VertexBIndex));
                }
                else if (facesAtC.Contains(candidate))
                {
                    neighbours.Add(new Tuple<TriangleFace, int, int>(candidate, face.GetIndices().VertexAIndex, face.GetIndices().VertexCIndex));
                }
            }
        }

        // Faces sharing edge BC do not touch A, so they appear only in this second pass.
        foreach (TriangleFace candidate in facesAtB)
        {
            if (!ReferenceEquals(candidate, face) && facesAtC.Contains(candidate))
            {
                neighbours.Add(new Tuple<TriangleFace, int, int>(candidate, face.GetIndices().VertexBIndex, face.GetIndices().VertexCIndex));
            }
        }

        return neighbours;
    }

    /// <summary>
    /// Tests whether a pair of faces is already marked. One direction is enough, because
    /// MarkPairChecked always records the pair both ways.
    /// </summary>
    private static bool IsPairChecked(IDictionary<string, HashSet<string>> checkedPairs, string firstKey, string secondKey)
    {
        if (!checkedPairs.TryGetValue(firstKey, out HashSet<string> partners))
        {
            return false;
        }

        return partners.Contains(secondKey);
    }

    /// <summary>
    /// Records the pair symmetrically, creating a partner set for either key the first time it is
    /// seen.
    /// </summary>
    private static void MarkPairChecked(IDictionary<string, HashSet<string>> checkedPairs, string firstKey, string secondKey)
    {
        if (!checkedPairs.ContainsKey(firstKey))
        {
            HashSet<string> firstPartners = new HashSet<string>();
            firstPartners.Add(secondKey);
            checkedPairs.Add(firstKey, firstPartners);
        }
        else
        {
            checkedPairs[firstKey].Add(secondKey);
        }

        if (!checkedPairs.ContainsKey(secondKey))
        {
            HashSet<string> secondPartners = new HashSet<string>();
            secondPartners.Add(firstKey);
            checkedPairs.Add(secondKey, secondPartners);
            return;
        }

        checkedPairs[secondKey].Add(firstKey);
    }

    /// <summary>
    /// Builds a face from index triples and the current vertex list. The indices must be in range
    /// of vertices, which InsertPoint ensures by appending before creating faces.
    /// </summary>
    private static TriangleFace CreateFace(IReadOnlyList<Vector32> vertices, LineRecord indices)
    {
        string key = BuildFaceKey(indices);
        // The triangle keeps the vertex order of the indices, which GetAngleAtVertex depends on.
        Projection projection = new Projection(new Triangle(
            vertices[indices.VertexAIndex],
            vertices[indices.VertexBIndex],
            vertices[indices.VertexCIndex]));
        return new TriangleFace(key, indices, projection);
    }

    /// <summary>
    /// Removes the face from the key index and from each of its three vertex sets, so later
    /// neighbour queries no longer find it.
    /// </summary>
    private static void RemoveFace(
        IDictionary<string, TriangleFace> facesByKey,
        IDictionary<int, HashSet<TriangleFace>> facesByVertex,
        TriangleFace face)
    {
        // The sets hold face objects, so Remove needs the same instance that AddFace stored.
        facesByKey.Remove(face.Key);
        facesByVertex[face.GetIndices().VertexAIndex].Remove(face);
        facesByVertex[face.GetIndices().VertexBIndex].Remove(face);
        facesByVertex[face.GetIndices().VertexCIndex].Remove(face);
    }

    /// <summary>
    /// Adds the face to the key index and to each vertex's set. Dictionary.Add throws if the key
    /// already exists, so callers check first when a duplicate is possible.
    /// </summary>
    private static void AddFace(
        IDictionary<string, TriangleFace> facesByKey,
        IDictionary<int, HashSet<TriangleFace>> facesByVertex,
        TriangleFace face)
    {
        facesByKey.Add(face.Key, face);
        LineRecord indices = face.GetIndices();

        if (!facesByVertex.ContainsKey(indices.VertexAIndex))
        {
            facesByVertex.Add(indices.VertexAIndex, new HashSet<TriangleFace>());
        }

        facesByVertex[indices.VertexAIndex].Add(face);

        if (!facesByVertex.ContainsKey(indices.VertexBIndex))
        {
            facesByVertex.Add(indices.VertexBIndex, new HashSet<TriangleFace>());
        }

        facesByVertex[indices.VertexBIndex].Add(face);

        if (!facesByVertex.ContainsKey(indices.VertexCIndex))
        {
            facesByVertex.Add(indices.VertexCIndex, new HashSet<TriangleFace>());
        }

        facesByVertex[indices.VertexCIndex].Add(face);
    }

    /// <summary>
    /// This is the face's area in the horizontal plane, used to size its sampling step.
    /// </summary>
    private static double GetProjectedArea(Projection projection)
    {
        return TriangleGeometry.Area(TriangleGeometry.ToTriangle2D(projection.GetTriangle()));
    }

    /// <summary>
    /// Builds a key for a face that does not depend on the order of its vertices.
    /// </summary>
    private static string BuildFaceKey(LineRecord indices)
    {
        int lowest;
        int middle;
        int highest;

        // Sorts the three indices by comparison, so every vertex order of the same triangle gives
        // the same key. For example, (7, 2, 5): 7 < 2 fails and 7 < 5 fails, so 7 is highest, and
        // 2 < 5 makes 2 the lowest and 5 the middle.
        if (indices.VertexAIndex < indices.VertexBIndex)
        {
            if (indices.VertexAIndex < indices.VertexCIndex)
            {
                lowest = indices.VertexAIndex;
                if (indices.VertexBIndex < indices.VertexCIndex)
                {
                    middle = indices.VertexBIndex;
                    highest = indices.VertexCIndex;
                }
                else
                {
                    middle = indices.VertexCIndex;
                    highest = indices.VertexBIndex;
                }
            }
            else
            {
                lowest = indices.VertexCIndex;
                middle = indices.VertexAIndex;
                highest = indices.VertexBIndex;
            }
        }
        else if (indices.VertexAIndex < indices.VertexCIndex)
        {
            lowest = indices.VertexBIndex;
            middle = indices.VertexAIndex;
            highest = indices.VertexCIndex;
        }
        else
        {
            highest = indices.VertexAIndex;
            if (indices.VertexBIndex < indices.VertexCIndex)
            {
                lowest = indices.VertexBIndex;
                middle = indices.VertexCIndex;
            }
            else
            {
                lowest = indices.VertexCIndex;
                middle = indices.VertexBIndex;
            }
        }

        // The sorted indices are placed into a resolved format string.
        return string.Format(StringResolver.ResolveString(-1973027776), lowest, middle, highest);
    }

    /// <summary>
    /// Samples the largest deviations above and below the face using a raster block.
    /// </summary>
    private static (Vector32 MaxPoint, double MaxDeviation, Vector32 MinPoint, double MinDeviation) SampleDeviationFromGrid(
        IMeasurementSource source,
        Projection projection,
        Rectangle2 bounds,
        double samplingStep)
    {
        // The sentinels and NaN points remain when no grid node falls inside the projection.
        double maxDeviation = double.MinValue;
        Vector32 maxPoint = Vector32.GetNaN();
        double minDeviation = double.MaxValue;
        Vector32 minPoint = Vector32.GetNaN();

        // Truncation drops the partial last cell. For example, a width of 10.7 at step 1 gives 10
        // columns, at offsets 0 through 9 from the minimum.
        int columns = (int)(bounds.GetWidth() / samplingStep);
        int rows = (int)(bounds.GetHeight() / samplingStep);

        // A side narrower than one step leaves no grid node, and the sentinel result is returned
        // without fetching a block.
        if (columns == 0 || rows == 0)
        {
            return (maxPoint, maxDeviation, minPoint, minDeviation);
        }

        // The whole block is fetched in one call instead of one query per point. This is why the
        // coarser steps go through this method.
        ElevationGrid grid = source.GetSampleBlock(bounds, columns, rows);
        float[,] values = grid.GetHeights();

        for (int column = 0; column < columns; column++)
        {
            for (int row = 0; row < rows; row++)
            {
                // The node positions are computed from the bounds and must line up with the
                // block's column and row indices.
                double x = bounds.GetMinX() + samplingStep * column;
                double y = bounds.GetMinY() + samplingStep * row;

                // Only positions for which InterpolateZStrict yields a value are sampled, which
                // keeps samples within the face.
                if (TriangleGeometry.InterpolateZStrict(projection, new Point2D(x, y)).HasValue)
                {
                    // The block is indexed row first, then column.
                    float z = values[row, column];
                    // Nodes with no data are replaced by the grid's fallback surface value before
                    // the deviation is measured.
                    if (z == grid.GetNoDataValue())
                    {
                        z = grid.NotAssignedSurface();
                    }

                    Vector32 sample = new Vector32(x, y, z);
                    double deviation = TriangleGeometry.DistanceAlongNormal(projection, sample);

                    if (deviation > maxDeviation)
                    {
                        maxDeviation = deviation;
                        maxPoint = new Vector32(x, y, sample.Z);
                    }

                    if (deviation < minDeviation)
                    {
                        minDeviation = deviation;
                        minPoint = new Vector32(x, y, sample.Z);
                    }
                }
            }
        }

        // The winning positions are queried again through the point-query path, so the returned
        // points carry elevations from the same lookup as the fine sampler.
        maxPoint = source.GetCoordinateWithValue(GeometryHelper.ToPoint2D(maxPoint));
        minPoint = source.GetCoordinateWithValue(GeometryHelper.ToPoint2D(minPoint));
        return (maxPoint, maxDeviation, minPoint, minDeviation);
    }

    /// <summary>
    /// Samples the largest deviations above and below the face within the given bounds.
    /// </summary>
    private static (Vector32 MaxPoint, double MaxDeviation, Vector32 MinPoint, double MinDeviation) SampleDeviation(
        IMeasurementSource source,
        Projection projection,
        Rectangle2 bounds,
        double samplingStep,
        double tolerance)
    {
        // Steps of at least six tolerances use one block fetch. With a tolerance of 0.03 that
        // means 0.18 and above, while finer steps query point by point.
        if (samplingStep >= 6.0 * tolerance)
        {
            return SampleDeviationFromGrid(source, projection, bounds, samplingStep);
        }

        double maxDeviation = double.MinValue;
        Vector32 maxPoint = Vector32.GetNaN();
        double minDeviation = double.MaxValue;
        Vector32 minPoint = Vector32.GetNaN();

        // Stepping starts at the minimum corner and stops before the maximum edge, so the far
        // boundary lies outside the sampled set.
        for (double x = bounds.GetMinX(); x < bounds.GetMaxX(); x += samplingStep)
        {
            for (double y = bounds.GetMinY(); y < bounds.GetMaxY(); y += samplingStep)
            {
                if (TriangleGeometry.InterpolateZStrict(projection, new Point2D(x, y)).HasValue)
                {
                    // Each sample's deviation is its signed distance from the face plane. The
                    // largest and smallest values are tracked separately for the two search
                    // phases.
                    Vector32 sample = source.GetCoordinateWithValue(x, y);
                    double deviation = TriangleGeometry.DistanceAlongNormal(projection, sample);

                    if (deviation > maxDeviation)
                    {
                        maxDeviation = deviation;
                        maxPoint = new Vector32(x, y, sample.Z);
                    }

                    if (deviation < minDeviation)
                    {
                        minDeviation = deviation;
                        minPoint = new Vector32(x, y, sample.Z);
                    }
                }
            }
        }

        // When nothing fell inside the projection, the sentinel deviations and NaN points are
        // returned, and the main loop's comparisons never pick them.
        return (maxPoint, maxDeviation, minPoint, minDeviation);
    }
}
