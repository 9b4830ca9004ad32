/*
 * Reduces point sequences of several kinds by repeatedly taking nodes from a PriorityNodeSet built
 * over an adapter and passing them to SwapNodes, until the next node's weight fails a
 * minimum-distance test and an optional target count. Each public async method wraps its input in
 * an adapter, reports 0.1 progress and hands the set to ReduceAsync, whose own progress is scaled
 * into the 0.1 to 1 range. The nodes left in the set are then rebuilt into a polygon, path or
 * ring. The synchronous methods block on the async ones with a progress callback that does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

static class DelayedOperations
{
    public static ReadOnlyPointList RunWithDelay(ReadOnlyPointList inFs, double minDist, int? desiredPoints)
    {
        // Blocks through Result, so any progress reporting is discarded; a null input yields null.
        return RunWithDelayAsync(inFs, minDist, desiredPoints, prog => Task.CompletedTask).Result;
    }

    public static async Task<ReadOnlyPointList> RunWithDelayAsync(ReadOnlyPointList inFs, double minDist, int? desiredPoints,
            Func<double, Task> progressFunc)
    {
        if (inFs == null)
        {
            return null;
        }
        // The target is lowered by one here and in ReduceCoordinatesAsync, but not in the frame or
        // geometry-point variants; for example, 10 becomes 9, so removal continues only while the
        // set's Count exceeds 9.
        if (desiredPoints.HasValue)
        {
            desiredPoints = desiredPoints.Value - 1;
        }
        var fac = new PriorityNodeSet<Point2D>(new PointAdapterA(inFs));
        await progressFunc(0.1);
        // maxDist is fixed at three times minDist, so with a target count a node whose weight is
        // below 3 * minDist can still be removed. An inner progress of 0.5 is reported as 0.1 +
        // 0.5 * 0.9 = 0.55.
        await ReduceAsync(fac, minDist, desiredPoints, minDist * 3, prog => progressFunc(0.1 + prog * 0.9));
        return GeometryExtensions5.BuildPolygon(fac.ToList());
    }

    public static ReadOnlyFrameList ExecuteWithDelay(ReadOnlyFrameList inFs, double minDist, int? desiredPoints)
    {
        return ExecuteWithDelayAsync(inFs, minDist, desiredPoints, prog => Task.CompletedTask).Result;
    }

    public static async Task<ReadOnlyFrameList> ExecuteWithDelayAsync(ReadOnlyFrameList inFs, double minDist, int? desiredPoints,
            Func<double, Task> progressFunc)
    {
        if (inFs == null)
        {
            return null;
        }
        var fac = new PriorityNodeSet<Point2D>(new SurveyPointComparer(inFs));
        await progressFunc(0.1);
        await ReduceAsync(fac, minDist, desiredPoints, minDist * 3, prog => progressFunc(0.1 + prog * 0.9));
        return GeometryExtensions4.MakeValidPath(fac.ToList());
    }

    public static Task<ItemSequence> ScheduleTask(ItemSequence inFs, double minDist, int? desiredPoints,
            Func<double, Task> progressFunc)
    {
        return ReduceCoordinatesAsync(new CoordinateAdapter(inFs), minDist, desiredPoints, progressFunc);
    }

    public static Task<ItemSequence> ScheduleAltTask(ItemSequence inFs, double minDist, int? desiredPoints,
            Func<double, Task> progressFunc)
    {
        return ReduceCoordinatesAsync(new MeasureEvaluator(inFs), minDist, desiredPoints, progressFunc);
    }

    private static async Task<ItemSequence> ReduceCoordinatesAsync(CoordinateAdapter featureSet, double minDist, int? desiredPoints,
            Func<double, Task> progressFunc)
    {
        if (desiredPoints.HasValue)
        {
            desiredPoints = desiredPoints.Value - 1;
        }
        var fac = new PriorityNodeSet<Vector32>(featureSet);
        await progressFunc(0.1);
        await ReduceAsync(fac, minDist, desiredPoints, minDist * 3, prog => progressFunc(0.1 + prog * 0.9));
        return GeometryExtensions5.BuildRing(fac.ToList());
    }

    public static Task<ItemList> ScheduleReportTask(ItemList inFs, double minDist, int? desiredPoints,
            Func<double, Task> progressFunc)
    {
        return ReduceGeometryPointsAsync(new GeometryPointAdapter(inFs), minDist, desiredPoints, progressFunc);
    }

    public static Task<ItemList> ScheduleReportAltTask(ItemList inFs, double minDist, int? desiredPoints,
            Func<double, Task> progressFunc)
    {
        return ReduceGeometryPointsAsync(new TripleMetricCalculator(inFs), minDist, desiredPoints, progressFunc);
    }

    private static async Task<ItemList> ReduceGeometryPointsAsync(GeometryPointAdapter featureSet, double minDist, int? desiredPoints,
            Func<double, Task> progressFunc)
    {
        var fac = new PriorityNodeSet<Vector32>(featureSet);
        await progressFunc(0.1);
        await ReduceAsync(fac, minDist, desiredPoints, minDist * 3, prog => progressFunc(0.1 + prog * 0.9));
        return GeometryExtensions4.MakeValidRing(fac.ToList());
    }

    private static async Task ReduceAsync<TPoint>(PriorityNodeSet<TPoint> fac, double minDist, int? desiredPoints,
        double? maxDist, Func<double, Task> progressFunc) where TPoint : struct
    {
        var deferred = new HashSet<LinkedNode2<TPoint>>();

        // A node qualifies when its weight is below minDist, or, with a target set, when the count
        // is still above the target and the weight is below maxDist. A null weight compares false
        // under C# lifted comparison, so such a node ends the loop.
        Func<PriorityNodeSet<TPoint>, LinkedNode2<TPoint>, bool> shouldAccumulate;
        if (desiredPoints != null)
        {
            if (maxDist != null)
            {
                shouldAccumulate = (points, lastPoint) =>
                    lastPoint != null && (lastPoint.GetWeight() < minDist
                        || (points.Count > desiredPoints.Value && lastPoint.GetWeight() < maxDist));
            }
            else
            {
                shouldAccumulate = (points, lastPoint) =>
                    lastPoint != null && (lastPoint.GetWeight() < minDist || points.Count > desiredPoints.Value);
            }
        }
        else
        {
            shouldAccumulate = (points, lastPoint) =>
                lastPoint != null && lastPoint.GetWeight() < minDist;
        }
        LinkedNode2<TPoint> first = fac.Peek();
        double? firstDist = first?.GetWeight();
        double progPct = 0;
        Func<PriorityNodeSet<TPoint>, LinkedNode2<TPoint>, Task> progress = async (points, point) =>
        {
            if (point != null && firstDist.HasValue && point.GetWeight().HasValue)
            {
                // This is the fraction of the way from the first peeked weight to minDist; for
                // example, first 2, minDist 10 and current 6 give 0.5. Only increases are passed
                // on.
                double lastPct = (point.GetWeight().Value - firstDist.Value) / (minDist - firstDist.Value);
                if (lastPct > progPct)
                {
                    progPct = lastPct;
                    await progressFunc(lastPct);
                }
                return;
            }
            // With no node or no weight to measure, progress is treated as complete.
            await progressFunc(1);
            progPct = 1;
        };

        int i = 0;
        var found = fac.Dequeue();
        while (shouldAccumulate(fac, found))
        {
            var segment = fac.GetSource().GetSegment(found.GetNext().GetValue(), found.GetPrevious().GetValue());
            // If the weight of the segment joining the node's neighbours is already in the set,
            // the node is held aside and the next one is tried. Held nodes are out of the set, so
            // Count drops while they wait.
            if (fac.ContainsWeight(segment))
            {
                deferred.Add(found);
                found = fac.Dequeue();
                continue;
            }
            // A successful removal puts every held node back before the swap, so they are taken
            // again against the changed neighbours.
            foreach (var node in deferred)
            {
                fac.AddNode(node);
            }
            deferred.Clear();
            fac.SwapNodes(found);
            found = fac.Dequeue();
            // Progress is reported once per ten removals; deferred nodes do not advance this
            // counter.
            if (++i >= 10)
            {
                await progress(fac, found);
                i = 0;
            }
        }
        // This makes the last report 1, whatever value the loop reached.
        await progressFunc(1);
    }
}
