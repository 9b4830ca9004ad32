/*
 * Implements the tolerance policy by tracing a contour around a point in sampled elevation data
 * and passing the traced shape to the converter factory. IsWithinTolerance opens a grid from the
 * paged source and calls TryMarchContour. That method samples a square window around the point,
 * uses FindMarchStart to pick the traceable cell nearest the window centre, and then lets March
 * walk from cell to cell. If the first walk does not close, the collected points are reversed and
 * the other branch is walked. A closed result goes to CreateFromMde and an open one to
 * CreateFromHpu; any failure returns false.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;

internal sealed class RouteSurveyor : ITolerancePolicy
{
    private readonly IUnitSettings2 unitSettings;
    private readonly IConverterFactory converterFactory;
    private readonly IPagedSource pagedSource;

    public RouteSurveyor(IUnitSettings2 unitSettings, IConverterFactory converterFactory, IPagedSource pagedSource)
    {
        this.unitSettings = unitSettings;
        this.converterFactory = converterFactory;
        this.pagedSource = pagedSource;
    }

    double ITolerancePolicy.GetTolerance()
    {
        // Fixed value, independent of unit settings.
        return 0.01;
    }

    bool ITolerancePolicy.IsWithinTolerance(Point2D point, double marchInterval)
    {
        // The using block disposes the grid whether marching returns or throws. The lambda gives
        // every output vertex marchInterval as its Z.
        using (var grid = this.pagedSource.GetItemAt(null, 100))
        {
            return this.TryMarchContour(point, marchInterval, grid, ind => new Vector32(ind.X, ind.Y, marchInterval));
        }
    }

    private static System.Tuple<Point2D, ContourCell> FindMarchStart(ElevationGrid grid, IMeasurementSource march, double marchInterval)
    {
        // Dimension 0 of the heights array is rows and dimension 1 is columns. Cell counts are one
        // less than sample counts, so a 5x5 array gives 4x4 cells with centre (2.5, 2.5).
        var rowLen = grid.GetHeights().GetLength(0);
        var colLen = grid.GetHeights().GetLength(1);
        var colCount = colLen - 1;
        var rowCount = rowLen - 1;

        var centerPoint = new Point2D(
            (double)colLen / 2,
            (double)rowLen / 2);
        System.Tuple<Point2D, ContourCell> minimum = null;
        var distance = double.MaxValue;

        for (int col = 0; col < colCount; col++)
        {
            for (int row = 0; row < rowCount; row++)
            {
                var sample = new ContourCell(grid, col, row, null, marchInterval);
                var next = sample.TraceNext(march);

                if (next != null)
                {
                    // Distance is measured from the cell's integer corner, not its traced point.
                    // Only a strictly smaller distance replaces the current best, so ties go to
                    // the first cell in column-major order.
                    var dist = GeometryHelper.Distance(centerPoint, new Point2D(col, row));
                    if (dist < distance)
                    {
                        minimum = next;
                        distance = dist;
                    }
                }
            }
        }

        // Null when no cell yields a trace, which TryMarchContour treats as failure.
        return minimum;
    }

    private bool TryMarchContour(Point2D point, double marchInterval, IMeasurementSource grid, System.Func<Point2D, Vector32> indToLocalPt)
    {
        // The window is 128 samples across with a 0.25 sample side, converted from metres when a
        // unit set is configured. At the default this gives a half-width of 0.25 * 128 * 0.5 = 16,
        // so the window is 32 units square around the point.
        var marchDiameterPixels = 128;
        var userProvidedMarchSideMeters = 0.25;
        if (this.unitSettings.GetUnitSet2() != null)
        {
            userProvidedMarchSideMeters = MeasurementSystemHelper.ConvertTo(
                                                  LengthUnit.Meter,
                                                  this.unitSettings.GetUnitSet2().Value.LengthUnit,
                0.25);
        }
        var marchDiameterMeters = userProvidedMarchSideMeters * marchDiameterPixels * 0.5;
        var localPixelBounds = new Rectangle2(
            point.X - marchDiameterMeters,
            point.Y - marchDiameterMeters,
            point.X + marchDiameterMeters,
            point.Y + marchDiameterMeters);
        var sampleGrid = grid.GetSampleAt(localPixelBounds, marchDiameterPixels);
        var minimum = FindMarchStart(sampleGrid, grid, marchInterval);
        if (minimum == null)
        {
            return false;
        }

        var exteriorResult = new List<Point2D>();
        var interiorPath = new HashSet<Point2D>();

        bool interiorCompleted;
        try
        {
            var startPoint = minimum.Item1;
            interiorCompleted = this.March(exteriorResult, interiorPath, grid, minimum, startPoint);
            if (!interiorCompleted)
            {
                // branching
                var branching = minimum.Item2.Advance(grid);
                // Advance supplies the cell on the other side of the start. Reversing the points
                // lets the second walk extend them from the start's end. The closure target
                // becomes the point where the first walk stopped.
                if (branching != null)
                {
                    var virtualPrimary = new System.Tuple<Point2D, ContourCell>(startPoint, branching);
                    exteriorResult.Reverse();
                    startPoint = exteriorResult.First();

                    interiorCompleted = this.March(exteriorResult, interiorPath, grid, virtualPrimary, startPoint);
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, including the step cap thrown by March, is logged and reported as
            // false.
            ExceptionReporter.LogException(ex, false);
            return false;
        }

        // The simplify tolerance is 70% of a sample side, for example 0.175 at the default of
        // 0.25.
        var simplifyErrorBucketSideMeters = userProvidedMarchSideMeters * 0.7;
        if (interiorCompleted)
        {
            var simplified = DelayedOperations.RunWithDelay(GeometryExtensions5.BuildPolygon(exteriorResult), simplifyErrorBucketSideMeters, null);
            if (simplified == null)
            {
                return false;
            }

            // Each simplified point is turned into a Vector32 by indToLocalPt before the ring is
            // built; a null ring means failure.
            var polygon = GeometryExtensions5.BuildRing(simplified.Select(ind => indToLocalPt(ind)));
            if (polygon == null)
            {
                return false;
            }

            this.converterFactory.CreateFromMde(polygon);
        }
        else
        {
            var simplified = DelayedOperations.ExecuteWithDelay(GeometryExtensions4.MakeValidPath(exteriorResult), simplifyErrorBucketSideMeters, null);
            if (simplified == null)
            {
                return false;
            }

            // Open results take the same path through a separate simplify call and are passed to
            // CreateFromHpu.
            var polyline = GeometryExtensions4.MakeValidRing(simplified.Select(ind => indToLocalPt(ind)));
            if (polyline == null)
            {
                return false;
            }

            this.converterFactory.CreateFromHpu(polyline);
        }

        return true;
    }

    private bool March(List<Point2D> exteriorResult, HashSet<Point2D> interiorPath, IMeasurementSource grid, System.Tuple<Point2D, ContourCell> minimum, Point2D startPoint)
    {
        // The start point is recorded before tracing but is not added to interiorPath, so
        // revisiting it does not trigger backtracking.
        exteriorResult.Add(minimum.Item1);
        var next = minimum.Item2.TraceNext(grid);
        var interiorCompleted = false;

        while (next != null && !interiorCompleted)
        {
            if (!interiorPath.Add(next.Item1))
            {
                // The result isn't an outside edge, so remove back to the result (because we cross over) and wrap
                var nextSampleIndex = next.Item1;
                // The repeated point is not appended again; popping stops once it is the last
                // entry. Each popped point is also removed from interiorPath so later steps may
                // pass through it.
                var backtrackCompleted = false;
                while (!backtrackCompleted)
                {
                    var lastResultIndex = exteriorResult.Count - 1;
                    var backtrackingResultIndex = exteriorResult[lastResultIndex];
                    if (backtrackingResultIndex == nextSampleIndex)
                    {
                        backtrackCompleted = true;
                    }
                    else
                    {
                        exteriorResult.RemoveAt(lastResultIndex);
                        interiorPath.Remove(backtrackingResultIndex);
                    }
                }
            }
            else
            {
                exteriorResult.Add(next.Item1);
            }

            next = next.Item2.TraceNext(grid);

            // Caps a walk that never closes or ends at two million points; the exception is caught
            // by TryMarchContour.
            if (exteriorResult.Count > 2000000)
            {
                throw new Exception("Too many march steps");
            }

            if (next != null)
            {
                // Closure is a proximity test within 0.0001 of startPoint rather than exact
                // equality. After a branch switch, startPoint is where the first walk ended.
                interiorCompleted = GeometryHelper.AreClose(startPoint, next.Item1, 0.0001);
            }
        }

        return interiorCompleted;
    }
}
