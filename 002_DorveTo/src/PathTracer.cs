/*
 * Follows a terrain feature forward from a starting segment, one matched point per step, and
 * yields each point until a stop condition hits or no match turns up. PlanRoute handles the
 * target-radius check and builds the stop condition. It then hands off to TracePoints, which runs
 * the loop. Each step, TracePoints samples a slope profile ahead of the current point and asks
 * FindBestMatch for the position whose slope window best fits a running reference window.
 * FindBestMatch scores every position with ScoreCandidate and the weighted helpers below it. The
 * step length changes according to whether matches keep succeeding.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Traces a terrain feature onwards from a segment by matching slope profiles along the way
/// </summary>
internal sealed class PathTracer : IPathPlanner
{
    /// <summary>
    /// Called only when the returned sequence starts to be enumerated, to obtain the height sampler
    /// for the trace.
    /// </summary>
    private readonly IPagedSource pagedSource;
    /// <summary>
    /// Supplies ToleranceMeters, which becomes the smallest step length TracePoints will use.
    /// </summary>
    private readonly IDocumentModel documentModel;

    public PathTracer(IPagedSource pagedSource, IDocumentModel documentModel)
    {
        this.pagedSource = pagedSource;
        this.documentModel = documentModel;
    }

    /// <summary>
    /// Returns a lazy sequence: apart from the log call and the early exit, no tracing work happens
    /// until the caller enumerates the result.
    /// </summary>
    IEnumerable<Vector32> IPathPlanner.PlanRoute(LineSegment segment, Vector32 target, double radius)
    {
        ResourceLoader.CreateReader().Log(ResourceLoader.GetResourceStream(), ",9e:Z-RQAN",
            new object[] { LogCategory2.Geometry, LogCategory2.Tracing, StringResolver.ResolveString(-1973153670) });

        // The radius is squared once so that each stop check can compare squared distances without
        // a square root, e.g. radius 3 gives a threshold of 9.
        double radiusSquared = Math.Pow(radius, 2d);
        Func<Vector32, bool> isNearTarget = location => GeometryHelper.DistanceSquared(location, target) < radiusSquared;

        // The early exit applies only when the segment does not already start at the target; if
        // the start equals the target, tracing runs even when the end lies inside the radius.
        if (segment.start != target)
        {
            if (isNearTarget(segment.end))
            {
                return Enumerable.Empty<Vector32>();
            }
        }

        // The sampler is passed as a factory, so GetItemAt runs once per enumeration of the
        // result, not when PlanRoute is called.
        return TracePoints(segment.start, segment.end, this.documentModel.ToleranceMeters(), () => this.pagedSource.GetItemAt(null, 100), isNearTarget);
    }

    /// <summary>
    /// An iterator method: everything in it, including the log call and sampleFactory, runs on
    /// first enumeration. Enumerating the result again restarts the trace with a fresh sampler.
    /// </summary>
    private static IEnumerable<Vector32> TracePoints(Vector32 start, Vector32 end, double minStepSize, Func<IMeasurementSource> sampleFactory, Func<Vector32, bool> stopCondition)
    {
        ResourceLoader.CreateReader().Log(ResourceLoader.GetResourceStream(), ",9e:Z-RQAN",
            new object[] { LogCategory2.Geometry, LogCategory2.Tracing, StringResolver.ResolveString(-1973153716) });

        Func<double, double, Vector32> sampler = sampleFactory().GetCoordinateWithValue;

        var initialProfile = new SmoothedProfile(start, end, 52, sampler, 8d);
        // The first reference window is an 11-value slope window taken at index 25 of a profile
        // along the initial segment; later matches blend into it.
        double[] referenceSlopes = initialProfile.GetSlopeWindow(25, 11);

        Vector33 initialVector = GeometryHelper.VectorBetween(start, end);
        // Only the horizontal part of the initial segment sets the first direction and the base
        // step length.
        initialVector = new Vector33(initialVector.X, initialVector.Y, 0d);

        double stepLength = initialVector.Length;
        Direction3D direction = VectorExtensions2.ToUnitVector(initialVector);
        Vector32 current = end;
        // Example: with a 10 m segment and a 1 m tolerance, baseStep is 10 and minStep is max(1,
        // 2) = 2.
        double baseStep = Math.Max(stepLength, minStepSize);
        double minStep = Math.Max(minStepSize, baseStep * 0.2);
        TraceStepMode mode = TraceStepMode.Steady;

        // Each pass probes one step ahead. A match yields a point; a miss only changes mode and
        // step length, and the switch below then applies that mode's step rule.
        while (mode != TraceStepMode.Finished)
        {
            Vector32 probeEnd = current + VectorExtensions2.Scale(direction, stepLength);
            var profile = new SmoothedProfile(current, probeEnd, 52, sampler, 8d);

            // When the profile is too short to hold a window, bestIndex stays -1 and bestScore is
            // double.MinValue, so the test below fails and the index is never used.
            FindBestMatch(profile, referenceSlopes, 11, out int bestIndex, out double bestScore);

            // Scores lie between 0 and 1 and rejected candidates score exactly 0, so 0.4 is the
            // acceptance threshold.
            if (bestScore > 0.4)
            {
                // The mode is chosen from the probe length before stepLength is replaced: a probe
                // shorter than baseStep means the tracer is still growing back after a run of
                // misses.
                mode = stepLength < baseStep ? TraceStepMode.Recovering : TraceStepMode.Steady;

                Vector32 next = profile.Points()[bestIndex];
                Vector33 step = GeometryHelper.VectorBetween(current, next);
                // The next probe starts from the real distance moved. Recovering then grows it by
                // minStep up to baseStep, while Steady resets it to baseStep.
                stepLength = step.Length;
                Direction3D stepDirection = VectorExtensions2.ToUnitVector(step);

                // Follow the found point, but smooth the change of direction
                double blend = 0.3;
                direction = VectorExtensions2.ToUnitVector(VectorExtensions2.Scale(direction, 1d - blend) + VectorExtensions2.Scale(stepDirection, blend));
                current = next;
                // The reference slowly follows the feature: 40% new window, 60% old, e.g. old 1.0
                // and new 0.0 give 0.6.
                referenceSlopes = Blend(referenceSlopes, profile.GetSlopeWindow(bestIndex, 11), 0.4);

                if (stopCondition != null && stopCondition(next))
                {
                    // The point that met the stop condition is still yielded; the loop ends after
                    // the consumer asks for the next item.
                    mode = TraceStepMode.Finished;
                }

                yield return next;
            }
            else
            {
                // Misses first halve the step down to minStep, then lengthen it in minStep
                // increments up to twice baseStep. With baseStep 10 and minStep 2, failures go 5,
                // 2.5, 2, then 4, 6, ..., 16, and a miss at 16 (at least 15) finishes the trace.
                if (mode == TraceStepMode.Steady || mode == TraceStepMode.Recovering)
                {
                    mode = TraceStepMode.Shrinking;
                }
                else if (mode == TraceStepMode.Expanding && stepLength >= baseStep * 1.5)
                {
                    mode = TraceStepMode.Finished;
                }
                else if (mode == TraceStepMode.Shrinking && stepLength <= minStep)
                {
                    mode = TraceStepMode.Expanding;
                }
            }

            switch (mode)
            {
                case TraceStepMode.Steady:
                    stepLength = baseStep;
                    break;
                case TraceStepMode.Recovering:
                    stepLength = Math.Min(baseStep, stepLength + minStep);
                    break;
                case TraceStepMode.Expanding:
                    stepLength = Math.Min(stepLength + minStep, baseStep * 2d);
                    break;
                case TraceStepMode.Shrinking:
                    stepLength = Math.Max(minStep, stepLength / 2d);
                    break;
                case TraceStepMode.Finished:
                    break;
                default:
                    throw new Exception(StringResolver.ResolveString(-1973153682));
            }
        }
    }

    /// <summary>
    /// Picks the highest-scoring position along the profile. On ties the earliest index wins,
    /// because only a strictly greater score replaces the best.
    /// </summary>
    private static void FindBestMatch(SmoothedProfile profile, double[] referenceSlopes, int windowSize, out int bestIndex, out double bestScore)
    {
        int half = referenceSlopes.Length / 2;
        double best = double.MinValue;
        int index = -1;

        // The first and last half-window positions are skipped so that each candidate window fits
        // inside the slope array; with an 11-value reference, half is 5.
        for (int i = half; i < profile.Slopes().Length - half; i++)
        {
            double[] candidateSlopes = profile.GetSlopeWindow(i, windowSize);
            Vector33 axis = GeometryHelper.VectorBetween(profile.StartPoint(), profile.EndPoint());
            Vector33 offset = GeometryHelper.VectorBetween(profile.StartPoint(), profile.Points()[i]);
            double score = ScoreCandidate(referenceSlopes, candidateSlopes, axis, offset, profile.StartPoint(), profile.Points()[i]);

            if (score > best)
            {
                best = score;
                index = i;
            }
        }

        bestIndex = index;
        bestScore = best;
    }

    /// <summary>
    /// Returns 0 for a rejected candidate, otherwise a weighted sum of four parts each between 0
    /// and 1. The weights 0.25 + 0.25 + 0.3 + 0.2 add to 1, so the total never exceeds 1.
    /// </summary>
    private static double ScoreCandidate(double[] referenceSlopes, double[] candidateSlopes, IPoint3D axis, IPoint3D offset, Vector32 from, Vector32 to)
    {
        double heightDifference = Math.Abs(from.Z - to.Z);
        // Any candidate more than 2 units above or below the profile start is rejected outright.
        if (heightDifference > 2d)
        {
            return 0d;
        }

        // Reject candidates that would need a climb steeper than 60 degrees
        if (Math.Atan(heightDifference / offset.Length) * 57.29577951308232 > 60d)
        {
            return 0d;
        }

        double profileDifference = WeightedDifference(referenceSlopes, candidateSlopes);
        double referenceLeft = WeightedLeftMean(referenceSlopes);
        double referenceRight = WeightedRightMean(referenceSlopes);
        double candidateLeft = WeightedLeftMean(candidateSlopes);
        double candidateRight = WeightedRightMean(candidateSlopes);
        double sideDifference = (Math.Abs(referenceLeft - candidateLeft) + Math.Abs(referenceRight - candidateRight)) / 2d;
        double contrast = Math.Abs(candidateRight - candidateLeft);

        // A candidate whose left and right mean slopes differ by less than 0.2 shows no edge to
        // follow and is rejected.
        if (contrast < 0.2)
        {
            return 0d;
        }

        Direction3D axisDirection = VectorExtensions2.ToUnitVector(axis);
        Direction3D offsetDirection = VectorExtensions2.ToUnitVector(offset);
        double angle = Math.Acos(VectorExtensions2.Dot(axisDirection, offsetDirection));

        // profileScore is 1 when the windows are equal and 0 once their mean difference reaches
        // 0.15; sideScore does the same with a 0.1 limit.
        double profileScore = Math.Max(0d, 0.15 - profileDifference) * 6.666666666666667;
        double sideScore = Math.Max(0d, 0.1 - sideDifference) * 10d;
        double contrastScore = Math.Min(1d, 2d * contrast / Math.PI);
        // angleScore is 1 for a point straight along the probe axis and falls to 0 at 90 degrees
        // or more off it.
        double angleScore = 1d - Math.Min(1d, 2d * angle / Math.PI);
        double angleWeight = 0.2;

        return profileScore * 0.25 + sideScore * 0.25 + contrastScore * 0.3 + angleScore * angleWeight;
    }

    /// <summary>
    /// Both arrays must be at least as long as first. Entries near the middle count fully and the
    /// rest fall off as 1/distance, e.g. weight 0.5 at two places from the middle.
    /// </summary>
    private static double WeightedDifference(double[] first, double[] second)
    {
        int middle = first.Length / 2;
        double totalWeight = 0d;
        double total = 0d;

        for (int i = 0; i < first.Length; i++)
        {
            // At the middle index the division gives positive infinity in double arithmetic, which
            // Math.Min caps at 1.
            double weight = Math.Min(1d, 1d / Math.Abs(middle - i));
            total += weight * Math.Abs(first[i] - second[i]);
            totalWeight += weight;
        }

        return total / totalWeight;
    }

    /// <summary>
    /// Averages the half of the window before the middle value, weighting entries more the closer
    /// they sit to the middle: weights 1 to 5 for an 11-value window, total 15.
    /// </summary>
    private static double WeightedLeftMean(double[] slopes)
    {
        var left = new double[slopes.Length / 2];
        Array.Copy(slopes, 0, left, 0, slopes.Length / 2);
        double totalWeights = 0d;

        for (int i = 0; i < left.Length; i++)
        {
            double weight = i + 1d;
            left[i] = left[i] * weight;
            totalWeights += weight;
        }

        return left.Sum() / totalWeights;
    }

    private static double WeightedRightMean(double[] slopes)
    {
        var right = new double[slopes.Length / 2];
        // The middle value is skipped; the right half starts just past it and is weighted in
        // mirror order, from 5 down to 1 for 11 values.
        Array.Copy(slopes, slopes.Length / 2 + 1, right, 0, slopes.Length / 2);
        double totalWeights = 0d;

        for (int i = 0; i < right.Length; i++)
        {
            double weight = right.Length - i;
            right[i] = right[i] * weight;
            totalWeights += weight;
        }

        return right.Sum() / totalWeights;
    }

    /// <summary>
    /// Linear mix of two equal-length arrays, where weight is the share taken from update.
    /// </summary>
    private static double[] Blend(double[] current, double[] update, double weight)
    {
        var blended = new double[current.Length];
        double remaining = 1d - weight;

        for (int i = 0; i < current.Length; i++)
        {
            blended[i] = weight * update[i] + remaining * current[i];
        }

        return blended;
    }
}
