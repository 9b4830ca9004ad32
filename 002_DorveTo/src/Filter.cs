using System;
using System.Collections.Generic;

/// <summary>
/// Finds the dense (flat) stretches of a sampled line, as the boundary extractor reads the rows
/// and columns at the edge of a height image.
/// </summary>
internal static class Filter
{
    /// <summary>
    /// Splits the samples into runs where each step from one sample to the next rises or falls
    /// no steeper than the given angle (rise over run of value against position); a run of two
    /// or more samples is a group. A lone sample between two steep steps belongs to no group.
    /// </summary>
    public static DenseGroup GetDenseGroup(IndexedValueSource source, Angle maximumSlope)
    {
        IReadOnlyList<Point2> samples = source.GetSamples();
        double limit = Math.Abs(maximumSlope.Tangent());
        var groups = new List<List<Point2>>();
        var current = new List<Point2>();
        for (int i = 0; i < samples.Count; i++)
        {
            if (current.Count > 0 && !IsGentle(current[current.Count - 1], samples[i], limit))
            {
                Close(groups, current);
                current = new List<Point2>();
            }
            current.Add(samples[i]);
        }
        Close(groups, current);
        return new DenseGroup(groups);
    }

    private static bool IsGentle(Point2 from, Point2 to, double limit)
    {
        double run = Math.Abs(to.GetX() - from.GetX());
        double rise = Math.Abs(to.GetY() - from.GetY());
        return run > 0 ? rise / run <= limit : rise == 0;
    }

    private static void Close(List<List<Point2>> groups, List<Point2> run)
    {
        if (run.Count >= 2)
        {
            groups.Add(run);
        }
    }
}
