/*
 * Builds a triangulation of the loaded points by enclosing them in one large triangle, inserting
 * the points one at a time, then removing that enclosing triangle again. ComputeLayout sets the
 * order: it creates a new ITriangleSource, calls CreateBoundingTriangle before any insertion and
 * RemoveBoundingTriangle after the last one. Both helpers work on the shared m_TriangleSource
 * field, and the source itself is returned as the IEntityCatalog.
 */
using System.Collections.Generic;

internal sealed class NodeLayoutEngine : ITriangulator
{
    private ITriangleSource m_TriangleSource;

    public IEntityCatalog ComputeLayout(IList<ScaledPoint> points, ProviderPair providerPair)
    {
        m_TriangleSource = new ITriangleSource(providerPair);
        m_TriangleSource.LoadPoints(points);

        // Reused for every insertion and passed by ref; only its Triangle is reset in the loop, so
        // any other state InsertPoint leaves in it carries over to the next point.
        Cursor2 startCursor = default(Cursor2);
        CreateBoundingTriangle();

        foreach (ScaledPoint point in m_TriangleSource.Points.Values)
        {
            // Every search restarts from DummyTriangle, whose Neighbors[0] CreateBoundingTriangle
            // pointed at the enclosing triangle.
            startCursor.Triangle = m_TriangleSource.DummyTriangle;
            NodeSlot slot = default(NodeSlot);

            InsertionResult result = m_TriangleSource.InsertPoint(point, ref startCursor, ref slot, false, false);
            // Only a Duplicate result is handled; the point is then marked Ignored and counted in
            // IgnoredPointCount, with a log entry only when logging is enabled.
            if (result != InsertionResult.Duplicate)
            {
                continue;
            }

            if (MessageLog.IsEnabled())
            {
                MessageLog.GetInstance().WriteWithContext(StringResolver.ResolveString(-1973032284), StringResolver.ResolveString(-1973032365));
            }

            point.Kind = PointKind.Ignored;
            m_TriangleSource.IgnoredPointCount++;
        }

        // HullSize is only known here, because RemoveBoundingTriangle counts it while walking
        // around the outside.
        m_TriangleSource.HullSize = RemoveBoundingTriangle();
        return m_TriangleSource;
    }

    private void CreateBoundingTriangle()
    {
        Cursor2 cursor = default(Cursor2);
        Bounds bounds = m_TriangleSource.Bounds;

        // Uses the larger side of the bounds, e.g. width 10 and height 4 give extent 10.
        double extent = bounds.Height > bounds.Width ? bounds.Height : bounds.Width;
        // All points coinciding gives zero width and height, which would put all three corners on
        // that point.
        if (extent == 0d)
        {
            extent = 1d;
        }

        // With Left 0, Right 10, Bottom 0, Top 4 and extent 10 the corners are (-500, -400), (510,
        // -400) and (5, 604), far outside every loaded point.
        double lowerY = bounds.Bottom - 40d * extent;
        m_TriangleSource.FirstCorner = new ScaledPoint(bounds.Left - 50d * extent, lowerY);
        m_TriangleSource.SecondCorner = new ScaledPoint(bounds.Right + 50d * extent, lowerY);
        m_TriangleSource.ThirdCorner = new ScaledPoint(0.5 * (bounds.Left + bounds.Right), bounds.Top + 60d * extent);

        m_TriangleSource.CreateTriangle(ref cursor);
        cursor.SetOrigin(m_TriangleSource.FirstCorner);
        cursor.SetDestination(m_TriangleSource.SecondCorner);
        cursor.SetApex(m_TriangleSource.ThirdCorner);

        // RemoveBoundingTriangle overwrites this slot, since this triangle is released there.
        m_TriangleSource.DummyTriangle.Neighbors[0] = cursor;
    }

    private int RemoveBoundingTriangle()
    {
        Cursor2 deadCursor = default(Cursor2);
        Cursor2 searchCursor = default(Cursor2);
        Cursor2 checkCursor = default(Cursor2);
        Cursor2 nextCursor = default(Cursor2);
        Cursor2 finalCursor = default(Cursor2);
        Cursor2 dissolveCursor = default(Cursor2);

        // Hull points are labelled only when the settings report no segments.
        bool labelHullPoints = !m_TriangleSource.Settings.HasSegments();

        // Steps from DummyTriangle onto the enclosing structure and stores finalCursor as the
        // point where the walk around the outside stops.
        nextCursor.Triangle = m_TriangleSource.DummyTriangle;
        nextCursor.Orientation = 0;
        nextCursor.Flip();
        nextCursor.Previous(ref finalCursor);
        nextCursor.Next();
        nextCursor.Flip();
        nextCursor.Previous(ref searchCursor);
        searchCursor.Flip();
        nextCursor.Next(ref checkCursor);
        checkCursor.Flip();

        // If the triangle across checkCursor's edge has Id -1, searchCursor moves one more step
        // before it is stored.
        if (checkCursor.Triangle.Id == -1)
        {
            searchCursor.Previous();
            searchCursor.Flip();
        }

        m_TriangleSource.DummyTriangle.Neighbors[0] = searchCursor;

        // One is added per loop pass, so five passes return 3.
        int hullSize = -2;
        while (!nextCursor.SameAs(finalCursor))
        {
            hullSize++;

            nextCursor.Previous(ref dissolveCursor);
            dissolveCursor.Flip();

            // Only triangles whose Id is not -1 are labelled, and an origin whose Label is already
            // nonzero keeps it.
            if (labelHullPoints && dissolveCursor.Triangle.Id != -1)
            {
                ScaledPoint origin = dissolveCursor.Origin();
                if (origin.Label == 0)
                {
                    origin.Label = 1;
                }
            }

            // nextCursor is read from the dead triangle before ReleaseTriangle gets it.
            dissolveCursor.Detach(m_TriangleSource.DummyTriangle);
            nextCursor.Next(ref deadCursor);
            deadCursor.Flip(ref nextCursor);
            m_TriangleSource.ReleaseTriangle(deadCursor.Triangle);

            // On reaching a triangle with Id -1 the walk continues from dissolveCursor.
            if (nextCursor.Triangle.Id == -1)
            {
                dissolveCursor.CopyTo(ref nextCursor);
            }
        }

        // The loop stops on finalCursor without releasing it, so its triangle is released here.
        m_TriangleSource.ReleaseTriangle(finalCursor.Triangle);
        return hullSize;
    }
}
