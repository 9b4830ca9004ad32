/*
 * Smooths a triangulation by repeated passes. Each pass moves every vertex whose Kind is 0 to the
 * area centroid of the ring around it, then rebuilds the triangulation from the moved points. The
 * calculator is taken once from the first provider and reused in every pass. The shared FlagState
 * is marked dirty at construction and is handed to the triangulator on each pass. The builder is
 * reset between passes, and the final triangles are copied back into the catalog the caller passed
 * in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class CentroidSolver : IQueueWriter {
    /// <summary>
    /// Only the first constructor creates this pool, which ResetPool hands to the provider pair as
    /// its second callback.
    /// </summary>
    private ItemPool pool;

    private ProviderPair providers;

    private IGeometryBuilder builder;

    private FlagState state;

    public CentroidSolver(IGeometryBuilder builder) {
        this.builder = builder;
        this.pool = new ItemPool();
        // The first callback builds a fresh calculator from ProviderFactory2 each time Enqueue
        // asks for one.
        this.providers = new ProviderPair(() => ProviderFactory2.Create(), this.ResetPool);
        FlagState state = new FlagState();
        state.SetIsDirty(true);
        this.state = state;
    }

    public CentroidSolver(IGeometryBuilder builder, ProviderPair providers) {
        this.builder = builder;
        this.providers = providers;
        FlagState state = new FlagState();
        state.SetIsDirty(true);
        this.state = state;
    }

    public void Enqueue(IEntityCatalog catalog) {
        // Runs ten passes by default.
        this.Enqueue(catalog, 10);
    }

    public void Enqueue(IEntityCatalog catalog, int iterations) {
        // Throws InvalidCastException unless the catalog also implements ITriangleSource.
        ITriangleSource source = (ITriangleSource)catalog;
        Triangulator triangulator = new Triangulator(this.providers);
        IGeometryCalculator calculator = this.providers.GetFirstProvider()();
        // The retry count comes from the vertex count of the input and is set once, before any
        // pass.
        this.state.SetRetryCount(source.Vertices.GetCount());
        for (int i = 0; i < iterations; i++) {
            this.MoveToCentroids(source, this.builder, calculator);
            // Each pass replaces source with a new triangulation, so the next pass reads the moved
            // points.
            source = (ITriangleSource)triangulator.Triangulate(this.ToPolygonData(source), this.state);
            // Clears the builder so the next pass's RingBuilder does not see this pass's geometry.
            this.builder.Reset();
        }
        // With zero or negative iterations the loop never runs, and the catalog is copied onto
        // itself.
        source.CopyTo((ITriangleSource)catalog);
    }

    private void MoveToCentroids(ITriangleSource source, IGeometryBuilder builder, IGeometryCalculator calculator) {
        RingBuilder rings = new RingBuilder(source, builder, calculator);
        foreach (Ring ring in rings.GetRings()) {
            // Vertices with any other Kind keep their position.
            if (ring.Vertex.Kind != 0) {
                continue;
            }
            double x;
            double y;
            this.ComputeCentroid(ring, out x, out y);
            ring.Vertex.X = x;
            ring.Vertex.Y = y;
        }
    }

    /// <summary>
    /// Uses the shoelace centroid: the sum of cross products is twice the signed area, so dividing
    /// by 3 times that sum gives the usual 1/(6A) factor. For the unit square
    /// (0,0),(1,0),(1,1),(0,1) the crosses are 0, 1, 1, 0 (sum 2) and sumX is 3, so x = 3/6 = 0.5,
    /// and likewise y. A ring with zero area gives NaN or infinity rather than an exception.
    /// </summary>
    private void ComputeCentroid(Ring ring, out double x, out double y) {
        double area = 0d;
        double sumX = 0d;
        double sumY = 0d;
        LayoutNode node = ring.GetEdge();
        // The ring is walked through siblings until the edge reached has a sibling with this
        // starting depth again.
        int start = node.GetSibling().GetDepth();
        do {
            Point2D4 current = node.GetItem();
            Point2D4 next = node.GetParent().GetItem();
            double cross = current.X * next.Y - next.X * current.Y;
            area += cross;
            sumX += (next.X + current.X) * cross;
            sumY += (next.Y + current.Y) * cross;
            node = node.GetSibling();
        } while (node.GetSibling().GetDepth() != start);
        x = sumX / (3d * area);
        y = sumY / (3d * area);
    }

    private PolygonData ToPolygonData(ITriangleSource source) {
        PolygonData data = new PolygonData(source.Points.Count);
        foreach (ScaledPoint value in source.Points.Values) {
            ScaledPoint point = value;
            // Every point enters the new triangulation with its Kind reset to None.
            point.Kind = PointKind.None;
            data.GetFirstItems().Add(point);
        }
        data.GetSecondItems().AddRange(source.Features.Values.Cast<IFeatureSource>());
        data.GetThirdItems().AddRange(source.Locations);
        data.GetFourthItems().AddRange(source.Markers);
        return data;
    }

    private ItemPool ResetPool() {
        return this.pool.Reset4();
    }
}
